/*
 * Hosts a given ITaskDispatcher as a single WCF service object. The constructor wraps the
 * dispatcher in a private adapter that carries the service behavior, and every call on the adapter
 * is forwarded unchanged to the wrapped dispatcher. Because one instance serves all requests
 * concurrently, that dispatcher receives calls from many threads at once.
 */
using System;
using System.ServiceModel;

namespace WellaNor.Common.Tasks
{
    /// <summary>
    /// Represents a service that hosts instances of <see cref="ITaskDispatcher"/>.
    /// </summary>
    public class TaskDispatcherServiceHost : ServiceHost
    {
        /// <summary>
        /// The unwrapped dispatcher, kept so callers can reach the object the host actually
        /// delegates to.
        /// </summary>
        private readonly ITaskDispatcher _underlyingTaskDispatcher;

        public TaskDispatcherServiceHost(ITaskDispatcher taskDispatcher, params Uri[] uris)
            : base(new ServicedTaskDispatcher(taskDispatcher), uris)
        {
            _underlyingTaskDispatcher = taskDispatcher;
        }

        public ITaskDispatcher UnderlyingTaskDispatcher
        {
            get { return _underlyingTaskDispatcher; }
        }

        /// <summary>
        /// Passing an instance to ServiceHost requires InstanceContextMode.Single. Multiple
        /// concurrency lets calls overlap on that instance, and fault messages include exception
        /// details for clients.
        /// </summary>
        [ServiceBehavior(
            Name = "WellaNor.Common.Tasks.TaskDispatcherServiceHost", 
            ConfigurationName = "WellaNor.Common.Tasks.TaskDispatcherServiceHost", 
            ConcurrencyMode = ConcurrencyMode.Multiple,
            InstanceContextMode = InstanceContextMode.Single,
            IncludeExceptionDetailInFaults = true)]
        private class ServicedTaskDispatcher : ITaskDispatcher
        {
            private readonly ITaskDispatcher _underlyingTaskDispatcher;

            public ServicedTaskDispatcher(ITaskDispatcher underlyingTaskDispatcher)
            {
                _underlyingTaskDispatcher = underlyingTaskDispatcher;
            }

            #region ITaskDispatcher Members

            public Guid RegisterAgent(Resource[] resources)
            {
                return _underlyingTaskDispatcher.RegisterAgent(resources);
            }

            public void UnregisterAgent(Guid agentId)
            {
                _underlyingTaskDispatcher.UnregisterAgent(agentId);
            }

            /// <summary>
            /// The Begin/End pair is passed through as is, so the wrapped dispatcher's own
            /// IAsyncResult reaches EndGetTask.
            /// </summary>
            public IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, object asyncState)
            {
                return _underlyingTaskDispatcher.BeginGetTask(agentId, asyncCallback, asyncState);
            }

            public ITask EndGetTask(IAsyncResult asyncResult)
            {
                return _underlyingTaskDispatcher.EndGetTask(asyncResult);
            }

            public void ReportRunningTasks(Guid agentId, Guid[] taskIds)
            {
                _underlyingTaskDispatcher.ReportRunningTasks(agentId, taskIds);
            }

            /// <summary>
            /// The completion report follows the same pattern: the result object from Begin must
            /// come back to EndReportTaskComplete.
            /// </summary>
            public IAsyncResult BeginReportTaskComplete(
                ITask task, 
                Exception exception, 
                AsyncCallback asyncCallback, 
                object asyncState)
            {
                return _underlyingTaskDispatcher.BeginReportTaskComplete(task, exception, asyncCallback, asyncState);
            }

            public void EndReportTaskComplete(IAsyncResult asyncResult)
            {
                _underlyingTaskDispatcher.EndReportTaskComplete(asyncResult);
            }
            #endregion
        }
    }
}
