/*
 * Event data carrying only a task id, fixed at construction.
 */
using System;

namespace WellaNor.Common.Tasks
{
	public class TaskIdEventArgs : EventArgs
	{
		private readonly Guid _taskId;

		public TaskIdEventArgs(Guid taskId)
		{
			_taskId = taskId;
		}

		public Guid TaskId
		{
			get { return _taskId; }
		}
	}
}
