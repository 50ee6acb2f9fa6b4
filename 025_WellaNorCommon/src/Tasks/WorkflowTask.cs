/*
 * Wraps an underlying task through DelegatingTask and tags it with a workflow instance id and a
 * workflow queue name. Both are set once by the constructor and exposed read-only. Because the
 * class is serializable, the queue name object must also be serializable for serialization to
 * succeed.
 */
using System;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public class WorkflowTask : DelegatingTask
    {
        #region Private Members

        /// <summary>
        /// Typed as IComparable, so any comparable value can serve as the queue name.
        /// </summary>
        private readonly IComparable _workflowQueueName;
        private Guid _workflowId;

        #endregion

        #region inline Constructors

        public WorkflowTask(Guid workflowId, IComparable workflowQueueName, ITask underlyingTask) :
            base(underlyingTask)
        {
            _workflowId = workflowId;
            _workflowQueueName = workflowQueueName;
        }

        #endregion

        #region Public Properties

        public IComparable WorkflowQueueName
        {
            get { return _workflowQueueName; }
        }

        public Guid WorkflowId
        {
            get { return _workflowId; }
        }

        #endregion

#region ToString
        /// <SUMMARY>
        /// Returns a string that represents the current object.
        /// </SUMMARY>
        /// <RETURNS>
        /// A string that represents the current object.
        /// </RETURNS>
        public override string ToString()
        {
            // The TaskMessages format string receives the workflow id as argument 0 and the
            // underlying task as argument 1. The queue name is not passed to it.
            return string.Format(
                TaskMessages.WorkflowTaskToString, 
                _workflowId,
                UnderlyingTask);
        }
#endregion
    }
}
