/*
 * Event data carrying the task an event concerns; the reference is readonly after construction.
 */
using System;

namespace WellaNor.Common.Tasks
{
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(ITask task)
        {
            _task = task;
        }

        public ITask Task
        {
            get { return _task; }
        }
        readonly ITask _task;
    }
}
