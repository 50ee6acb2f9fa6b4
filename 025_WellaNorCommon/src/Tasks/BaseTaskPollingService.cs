/*
 * Service base that calls Poll once per PollingInterval while the service is started. StartImpl
 * runs PollingLoop through Asynchronous, using the timer service as its thread pool. Each pass
 * starts a timer and yields it. When the loop resumes, it polls only if the service is still
 * started and EndTimer returns true. StopImpl cancels the pending timer.
 */
using System;
using System.Collections.Generic;
using WellaNor.Common.Tracking;

namespace WellaNor.Common.Tasks
{
    public abstract class BaseTaskPollingService : BaseTaskService
    {
        protected BaseTaskPollingService(ITimerService timerService)
        {
            _timerService = timerService;
        }

        protected ITimerService TimerService
        {
            get { return _timerService; }
        }

        public abstract TimeSpan PollingInterval { get; set; }
        protected override void StartImpl()
        {
            base.StartImpl();
            Asynchronous.ExecuteAsynchronously(TimerService, PollingLoop());
        }

        protected override void StopImpl()
        {
            if (_timer != null)
            {
                _timerService.Cancel(_timer);
            }
            base.StopImpl();
        }

        IEnumerable<IAsyncResult> PollingLoop()
        {
            while (Started)
            {
                // PollingInterval is read on every pass, so a change takes effect from the next
                // timer.
                _timer = TimerService.BeginTimer(TimerService.UtcNow + PollingInterval, Asynchronous.Callback, Asynchronous.State);
                yield return _timer;

                if (Started && TimerService.EndTimer(_timer))
                {
                    try
                    {
                        Poll();
                    }
                    catch (Exception e)
                    {
                        // Poll exceptions are logged and swallowed, so one failure does not end
                        // the loop.
                        Logs.WriteException(string.Format("Ignoring {0} poll exception: ", this), e);
                    }
                }
            }
        }

        protected abstract void Poll();

        private readonly ITimerService _timerService;
        private IAsyncResult _timer;
    }
}
