/*
 * Event data holding a task id, stored through the base class, and the TaskExecutionStatus
 * supplied when that task timed out. Both are fixed when the object is built.
 */
using System;

namespace WellaNor.Common.Tasks
{
    public class TaskTimedOutEventArgs : TaskIdEventArgs
    {
        #region Private Members

        private readonly TaskExecutionStatus _taskExecutionStatus;

        #endregion

        #region Constructors

        public TaskTimedOutEventArgs(Guid taskId, TaskExecutionStatus taskExecutionStatus)
            : base(taskId)
        {
            _taskExecutionStatus = taskExecutionStatus;
        }

        #endregion

        #region Public Properties

        public TaskExecutionStatus TaskExecutionStatus
        {
            get { return _taskExecutionStatus; }
        }

        #endregion
    }
}
