/*
 * Keeps the set of task ids currently running on one agent. On each poll of the base polling
 * service, every five minutes by default, it sends a snapshot of that set with the agent id to the
 * dispatcher as a heartbeat. The set is guarded by SyncRoot. Poll copies it under the lock and
 * calls the dispatcher outside the lock, so a slow report does not block AddTaskId or
 * RemoveTaskId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WellaNor.Common.Tasks
{
	public class RunningTaskReporter : BaseTaskPollingService, IRunningTaskReporter
	{
		private TimeSpan _pollInterval = TimeSpan.FromMinutes(5);
		/// <summary>
		/// As a set, adding an id twice keeps one entry, and removing an absent id does nothing.
		/// </summary>
		private readonly HashSet<Guid> _runningTaskIds = new HashSet<Guid>();
		private readonly ITaskDispatcher _taskDispatcher;

		#region Constructor

		public RunningTaskReporter(ITaskDispatcher taskDispatcher, ITimerService timerService)
			: base(timerService)
		{
			_taskDispatcher = taskDispatcher;
		}

		#endregion

		#region Public Properties

		public override TimeSpan PollingInterval
		{
			get { return _pollInterval; }
			set { _pollInterval = value; }
		}

		#endregion
		
		#region Running tasks bookkeeping
		
		#region Implementation of IRunningTaskReporter

		public Guid AgentId { get; set; }
		
		public void AddTaskId(Guid taskId)
		{
			lock (SyncRoot)
				_runningTaskIds.Add(taskId);
		}
		
		public void RemoveTaskId(Guid taskId)
		{
			lock (SyncRoot)
				_runningTaskIds.Remove(taskId);
		}
		
		#endregion

		#endregion

		#region BaseTaskPollingService

		protected override void Poll()
		{
			Guid[] taskIds;

			lock (SyncRoot)
				taskIds = _runningTaskIds.ToArray();
			
			_taskDispatcher.ReportRunningTasks(AgentId, taskIds);
		}

		#endregion
	}
}
