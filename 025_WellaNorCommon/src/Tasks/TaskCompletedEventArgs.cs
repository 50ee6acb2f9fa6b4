/*
 * Event data for a finished task, carrying the exception it finished with, stored exactly as
 * passed, null included.
 */
using System;

namespace WellaNor.Common.Tasks
{
    public class TaskCompletedEventArgs : TaskEventArgs
    {
        public TaskCompletedEventArgs(ITask task, Exception exception) : base(task)
        {
            _exception = exception;
        }

        public Exception Exception
        {
            get { return _exception; }
        }
        readonly Exception _exception;
    }
}
