/*
 * Wraps a failure from a task, with the task id in the message and the task itself carried through
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public class TaskExecutionException : ApplicationException
    {
        /// <summary>
        /// task must be non-null, because its Id is read while the message is built.
        /// </summary>
        public TaskExecutionException(ITask task, Exception innerException) :
            base(string.Format(TaskMessages.TaskExecutionException, task.Id), innerException)
        {
            _task = task;
        }

        public TaskExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _task = (ITask) info.GetValue("Task", typeof (ITask));
        }

        /// <summary>
        /// Stores the task under the key Task, which the serialization constructor reads back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Task", _task);
        }

        public ITask Task
        {
            get { return _task; }
        }

        private static readonly object _taskData = new object();
        private readonly ITask _task;
    }
}
