/*
 * Start and Stop flip a volatile started flag under one lock, and call StartImpl or StopImpl once
 * per change of state. Repeat calls return without effect, and Dispose stops the service.
 */
namespace WellaNor.Common.Tasks
{
    public abstract class BaseTaskService : ITaskService
    {
        protected object SyncRoot
        {
            get { return _syncRoot; }
        }

        public void Start()
        {
            lock (_syncRoot)
            {
                if (Started)
                {
                    return;
                }
                // Set before StartImpl, so subclass code that checks Started, such as a polling
                // loop, already sees true.
                _started = true;
                StartImpl();
            }
        }

        protected virtual void StartImpl()
        {}

        public void Stop()
        {
            lock (_syncRoot)
            {
                if (Stopped)
                {
                    return;
                }
                _started = false;
                StopImpl();
            }
        }

        protected virtual void StopImpl()
        {}

        protected bool Started
        {
            get { return _started; }
        }

        protected bool Stopped
        {
            get { return !_started; }
        }

        public virtual void Dispose()
        {
            Stop();
        }

        private readonly object _syncRoot = new object();
        private volatile bool _started;
    }
}
