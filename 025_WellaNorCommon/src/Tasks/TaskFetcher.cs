/*
 * Runs a background loop that keeps asking the dispatcher for a task for the current AgentId and
 * raises TaskAvailable on the thread pool for each task it receives. StartImpl hands the GetTasks
 * iterator to Asynchronous.ExecuteAsynchronously. The iterator yields each BeginGetTask result and
 * then collects it with EndGetTask. _isLoopRunning, guarded by SyncRoot, keeps a single loop
 * alive. After each fetch the loop checks Started, so stopping takes effect only after the fetch
 * in progress finishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Common.Tasks
{
    public class TaskFetcher : BaseTaskService, ITaskFetcher
    {
        #region Private Members

        private readonly ITaskDispatcher _taskDispatcher;
        private readonly IThreadPool _threadPool;
        private Guid _agentId;
        /// <summary>
        /// True while a fetch loop is alive. It is read and written only under SyncRoot.
        /// </summary>
        private bool _isLoopRunning;

        #endregion

        #region Constructors

        public TaskFetcher(ITaskDispatcher taskDispatcher, IThreadPool threadPool)
        {
            _taskDispatcher = taskDispatcher;
            _threadPool = threadPool;
        }

        #endregion

        #region ITaskFetcher Members

        public Guid AgentId
        {
            get { return _agentId; }
            set { _agentId = value; }
        }

        #endregion

        #region BaseTaskService Members

        protected override void StartImpl()
        {
            lock (SyncRoot)
            {
                // If the service is stopped while a fetch is still pending and then started again,
                // no second loop is made. The old loop reads Started as true after its fetch and
                // keeps going.
                if (_isLoopRunning)
                    return; // Loop already running

                // Start a new background loop.
                _isLoopRunning = true;
                Asynchronous.ExecuteAsynchronously(_threadPool, GetTasks());
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "WellaNor.Common.Tasks.TaskFetcher+<>c__DisplayClass6")]
        private IEnumerable<IAsyncResult> GetTasks()
        {
            IAsyncResult asr;
            bool loopRunning = true;
            try
            {
            for (; ; )
            {
                // AgentId is read on every pass, so a change applies to the next fetch.
                asr = _taskDispatcher.BeginGetTask(_agentId, Asynchronous.Callback, Asynchronous.State);
                yield return asr;

                ITask task = _taskDispatcher.EndGetTask(asr);
                // Send an event about the task
                if (task != null)
                {
                    // The task variable is declared inside the loop, so each queued handler
                    // captures its own task. Raising the event on the thread pool keeps handlers
                    // from delaying the next fetch.
                    _threadPool.QueueUserWorkItem(
                        delegate // event firer
                        {
                            EventHelpers.FireEvent(TaskAvailable, this, new TaskEventArgs(task));
                        });
                }

                lock (SyncRoot)
                {
                    // The flag is updated in the same lock that StartImpl checks. Either a Start
                    // sees the loop running and this loop sees Started as true, or the loop ends
                    // and the next Start launches a new one.
                    loopRunning = Started;
                    _isLoopRunning = loopRunning;
                }

                if (loopRunning)
                    continue;

                break; // No longer running
            }
            }
            finally
            {
                // A fetch that throws ends the loop as well, and must not keep a later Start out.
                if (loopRunning)
                    lock (SyncRoot)
                        _isLoopRunning = false;
            }
}

#endregion

#region Events

        public event EventHandler<TaskEventArgs> TaskAvailable;

#endregion
    }
}
