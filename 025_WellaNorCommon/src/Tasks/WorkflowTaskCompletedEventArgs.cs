/*
 * Event data describing a finished workflow run for a task: the workflow runtime, the instance id,
 * the task and an exception. Everything except the exception is fixed when the object is built.
 */
using System;
using System.Workflow.Runtime;

namespace WellaNor.Common.Tasks
{
    [Serializable] 
    public class WorkflowTaskCompletedEventArgs : EventArgs
    {
        #region Private Members

        private readonly WorkflowRuntime _workflowRuntime;
        private readonly Guid _instanceId;
        private readonly ITask _task;
        /// <summary>
        /// Not readonly because the Exception property has a setter, so a handler can replace or
        /// clear it after construction.
        /// </summary>
        private Exception _exception;

        #endregion

        #region Constructors

        public WorkflowTaskCompletedEventArgs(WorkflowRuntime workflowRuntime, Guid instanceId, ITask task, Exception exception)
        {
            _workflowRuntime = workflowRuntime;
            _instanceId = instanceId;
            _task = task;
            _exception = exception;
        }

        #endregion

        #region Public Properties

        public WorkflowRuntime WorkflowRuntime
        {
            get { return _workflowRuntime; }
        }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        public ITask Task
        {
            get { return _task; }
        }

        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        #endregion
    }
}
