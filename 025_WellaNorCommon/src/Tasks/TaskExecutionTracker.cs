/*
 * Keeps the dispatcher's per-task state in the task database and the matching resource requests in
 * the resource manager, changing both within one transaction per call. Tasks are stored with idle
 * and nonexistent-resources deadlines, then switched to Executing with an execution deadline and a
 * status-update deadline that heartbeats keep moving forward. Each poll asks the database for
 * expired tasks and raises TaskTimedOut with each task's id and status, leaving removal to the
 * subscriber.
 */
using System;
using System.Linq;
using System.Transactions;
using WellaNor.Common.Exceptions;

namespace WellaNor.Common.Tasks
{
    public class TaskExecutionTracker : BaseTaskPollingService, ITaskExecutionTracker
	{
		private readonly ITaskDatabase _taskDatabase;
		private readonly IResourceManager _resourceManager;

		/// <summary>
		/// How long an executing task may go without a status update. The default of 15 minutes
		/// spans three of the default 5-minute polls.
		/// </summary>
		private TimeSpan _statusUpdateTimeout = TimeSpan.FromMinutes(15);
		private TimeSpan _pollingInterval = TimeSpan.FromMinutes(5);

		#region Constructor

		public TaskExecutionTracker(ITaskDatabase taskDatabase,
									ITimerService timerService,
									IResourceManager resourceManager)
			: base(timerService)
		{
			_taskDatabase = taskDatabase;
			_resourceManager = resourceManager;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Time allowed between status updates of an executing task
		/// </summary>
		public TimeSpan StatusUpdateTimeout
		{
			get { return _statusUpdateTimeout; }
			set { _statusUpdateTimeout = value; }
		}

		#endregion
		
		#region Task Properties
		
		public void AddTask(ITask task)
		{
			using (var transactionScope = new TransactionScope())
			{
				// Each deadline is computed from the task's own timeout setting, counted from the
				// current time.
				_taskDatabase.AddTask(task,
					task.Id,
					task.IdleTimeout.GetTimeoutDateTimeUtc(TimerService.UtcNow),
					task.NonexistentResourcesTimeout.GetTimeoutDateTimeUtc(TimerService.UtcNow));

				_resourceManager.AddRequest(task.Id, task.GetRequestedResources().ToArray());

				transactionScope.Complete();
			}
		}

		public bool RemoveTask(Guid taskId)
		{
			using (var transactionScope = new TransactionScope())
			{
				var result = _taskDatabase.RemoveTask(taskId);

				// The resource request is removed only when the database reports it held the task;
				// otherwise the call returns false without touching the resource manager.
				if (result)
					_resourceManager.RemoveRequest(taskId);

				transactionScope.Complete();

				return result;
			}
		}
		
		public void MarkTaskAsExecuting(ITask task)
		{
			using (var transactionScope = new TransactionScope())
			{
				_taskDatabase.UpdateTaskStatus(task.Id, TaskExecutionStatus.Executing);

				_taskDatabase.UpdateTaskExecutionTimeout(task.Id,
					task.ExecutionTimeout.GetTimeoutDateTimeUtc(TimerService.UtcNow));

				// This nested scope joins the current transaction, so the status, the execution
				// deadline and the status-update deadline commit together.
				UpdateTaskActivityStatus(task.Id);

				transactionScope.Complete();
			}
		}

		public void UpdateTaskActivityStatus(Guid taskId)
		{
			using (var transactionScope = new TransactionScope())
			{
				_taskDatabase.UpdateTaskStatusUpdateTimeout(taskId, TimerService.UtcNow + StatusUpdateTimeout);
				transactionScope.Complete();
			}
		}

		/// <summary>
		/// Checks if the requested resources exist, and if they do, resets the timeout.
		/// Otherwise it returns false.
		/// This allows tasks to wait idly for resources to appear if resource usage goes down.
		/// </summary>
		/// <param name="task"></param>
		/// <returns>True if the timeout was reset. False if the resources don't exist.</returns>
		public bool CheckAndUpdateNonexistentResourcesTimeout(ITask task)
		{
			using (var transactionScope = new TransactionScope())
			{
				// Make sure the resources needed by the task still exist.
				if (!_resourceManager.DoRequestResourcesExist(task.Id))
				{
					// Complete is called on the false path too, so this read does not doom the
					// caller's transaction.
					transactionScope.Complete();
					return false;
				}

				_taskDatabase.UpdateTaskNonExistentResourcesTimeout(task.Id, task.NonexistentResourcesTimeout.GetTimeoutDateTimeUtc(TimerService.UtcNow));

				transactionScope.Complete();
				return true;
			}
		}
		
		#endregion
		
		#region Implementation of ITaskExecutionTracker

		public event EventHandler<TaskTimedOutEventArgs> TaskTimedOut;
		
		#endregion

		#region BaseTaskPollingService Members

		public override TimeSpan PollingInterval
		{
			get { return _pollingInterval; }
			set { _pollingInterval = value; }
		}

		/// <summary>
		/// Each expired pair carries a task id and the status the dispatcher uses to choose the
		/// handling; for example, NonExistentResourcesTimeout may only extend the wait.
		/// </summary>
		protected override void Poll()
		{
			RetryTransactionException.RetryIfNecessary(
				delegate
					{
						foreach (var pair in _taskDatabase.GetExpiredTasks(TimerService.UtcNow))
						{
							EventHelpers.FireEvent(TaskTimedOut, this, new TaskTimedOutEventArgs(pair.Key, pair.Value));
						}
					});
		}

		#endregion
	}
}
