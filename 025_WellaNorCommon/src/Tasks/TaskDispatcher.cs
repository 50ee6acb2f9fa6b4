/*
 * Coordinates task submitters and execution agents. Submitted tasks go to the execution tracker,
 * which stores them and files their resource requests, while agents register their resources
 * through the agent tracker. Agents fetch work through BeginGetTask and EndGetTask, which ask the
 * resource manager for a task matching the agent and mark that task executing. Agents also send
 * running task ids as heartbeats and report completion, which removes the task and raises
 * TaskCompleted. The tracker's TaskTimedOut event ends the same way, but with a TimeoutException.
 * Start and Stop drive both trackers, whose polls detect expired agents and tasks.
 */
using System;
using WellaNor.Common.Exceptions;
using System.Transactions;

namespace WellaNor.Common.Tasks
{
	public class TaskDispatcher : BaseTaskService, ITaskDispatcher
	{
		#region Private Fields

		private readonly ITaskDatabase _taskDatabase;
		private readonly ITimerService _timerService;
		private readonly IResourceManager _resourceManager;
		private readonly ITaskExecutionAgentTracker _taskExecutionAgentTracker;
		private readonly ITaskExecutionTracker _taskExecutionTracker;
		/// <summary>
		/// Passed to the resource manager as the wait allowed for each BeginGetTask request; 30
		/// seconds by default.
		/// </summary>
		private TimeSpan _getTaskTimeoutInterval = TimeSpan.FromSeconds(30);

		#endregion

		#region Constructors

		/// <summary>
		/// Builds both trackers on the default timer service, sharing the same database and
		/// resource manager with them.
		/// </summary>
		public TaskDispatcher(ITaskDatabase taskDatabase,
							  IResourceManager resourceManager)
			: this(taskDatabase,
				   TimerService.Default,
				   resourceManager,
				   new TaskExecutionAgentTracker(taskDatabase, TimerService.Default, resourceManager),
				   new TaskExecutionTracker(taskDatabase, TimerService.Default, resourceManager))
		{
		}

		public TaskDispatcher(ITaskDatabase taskDatabase,
							  ITimerService timerService,
							  IResourceManager resourceManager,
							  ITaskExecutionAgentTracker taskExecutionAgentTracker,
							  ITaskExecutionTracker taskExecutionTracker)
		{
			_taskDatabase = taskDatabase;
			_timerService = timerService;
			_resourceManager = resourceManager;
			_taskExecutionAgentTracker = taskExecutionAgentTracker;
			_taskExecutionTracker = taskExecutionTracker;

			// Timeouts found when the tracker polls are handled by TaskTimedOut below.
			_taskExecutionTracker.TaskTimedOut += TaskTimedOut;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The amount of time to wait for a task during a fetch before timing out
		/// </summary>
		public TimeSpan GetTaskTimeoutInterval
		{
			get { return _getTaskTimeoutInterval; }
			set { _getTaskTimeoutInterval = value; }
		}

		#endregion

		#region BaseTaskService Implementation

		protected override void StartImpl()
		{
			base.StartImpl();

			_taskExecutionAgentTracker.Start();
			_taskExecutionTracker.Start();
		}

		protected override void StopImpl()
		{
			base.StopImpl();
			
			_taskExecutionAgentTracker.Stop();
			_taskExecutionTracker.Stop();
		}

		#endregion

		#region Implementation of ITaskDispatcherService
		
		public Guid RegisterAgent(Resource[] resources)
		{
			return _taskExecutionAgentTracker.Register(resources);
		}

		public void UnregisterAgent(Guid agentId)
		{
			_taskExecutionAgentTracker.Unregister(agentId);
		}

		/// <summary>
		/// Extends the agent's expiry first, which throws InvalidOperationException if the agent
		/// has already expired. It then starts an asynchronous resource request for that agent.
		/// Suppress keeps the waiting request out of any ambient transaction. The result is
		/// captured from inside the delegate given to RetryIfNecessary.
		/// </summary>
		public IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, object asyncState)
		{
			IAsyncResult result = null;
			RetryTransactionException.RetryIfNecessary(delegate
				{
					using (new TransactionScope(TransactionScopeOption.Suppress))
					{
						_taskExecutionAgentTracker.CheckAndUpdateActivityStatus(agentId);

						// Start a resource request specific to this task execution agent.
						result = _resourceManager.BeginSatisfyRequest(agentId, GetTaskTimeoutInterval, asyncCallback, asyncState);
					}
				});

			return result;
		}

		/// <summary>
		/// Returns null when the request yields no task id or when a RetryTransactionException is
		/// thrown. Otherwise it loads the task, marks it executing and sets its status-update
		/// deadline. The nested tracker scopes join this transaction, so if any step throws,
		/// Complete is skipped and every change rolls back.
		/// </summary>
		public ITask EndGetTask(IAsyncResult asyncResult)
		{
			try
			{
				using (var transactionScope = new TransactionScope())
				{
					var taskId = _resourceManager.EndSatisfyRequest(asyncResult);
					if (!taskId.HasValue)
					{
						// Completing even on the empty path keeps this scope from aborting a
						// surrounding transaction.
						transactionScope.Complete();
						return null;
					}

					var task = _taskDatabase.GetTask(taskId.Value);

					// Mark the task status as 'Executing' so that we don't try to fetch it again.
					_taskExecutionTracker.MarkTaskAsExecuting(task);

					_taskExecutionTracker.UpdateTaskActivityStatus(task.Id);

					transactionScope.Complete();

					return task;
				}
			}
			catch (RetryTransactionException)
			{
				return null;
			}
		}

		#endregion

		#region Implementation of ITaskExecutionAgentObserver and TaskExecutionTrackerObserver

		/// <summary>
		/// Handles an agent heartbeat. It extends the agent's expiry, which throws if the agent has
		/// already expired, then moves each listed task's status-update deadline to now plus the
		/// tracker's StatusUpdateTimeout.
		/// </summary>
		public void ReportRunningTasks(Guid agentId, Guid[] taskIds)
		{
			RetryTransactionException.RetryIfNecessary(delegate
				{
					_taskExecutionAgentTracker.CheckAndUpdateActivityStatus(agentId);

					foreach (var taskId in taskIds)
					{
						_taskExecutionTracker.UpdateTaskActivityStatus(taskId);
					}
				});
		}

		/// <summary>
		/// TaskCompleted fires only when RemoveTask reports that it removed the task. TaskTimedOut
		/// uses the same guard, so only the path that does the removal raises the event. The work
		/// finishes before returning, and the IAsyncResult handed back is already completed.
		/// </summary>
		public IAsyncResult BeginReportTaskComplete(ITask task, Exception exception, AsyncCallback asyncCallback, object asyncState)
		{
			RetryTransactionException.RetryIfNecessary(delegate
				{
					using (var transactionScope = new TransactionScope())
					{
						if (_taskExecutionTracker.RemoveTask(task.Id))
						{
							var eventArgs = new TaskCompletedEventArgs(task, exception);
							EventHelpers.FireEvent(TaskCompleted, this, eventArgs);
						}

						transactionScope.Complete();
					}
				});

			return AsyncResult.CompleteSynchronously(asyncCallback, asyncState);
		}

		public void EndReportTaskComplete(IAsyncResult asyncResult)
		{
		}

		#endregion

		#region ITaskExecutionService

		/// <summary>
		/// The scope joins any ambient transaction, so the task record and its resource request
		/// commit or roll back with the caller's transaction.
		/// </summary>
		public void SubmitTask(ITask task)
		{
			using (var transactionScope = new TransactionScope())
			{
				_taskExecutionTracker.AddTask(task);

				transactionScope.Complete();
			}
		}

		#endregion

		#region Implementation of ITaskExecutionServic

		public event EventHandler<TaskCompletedEventArgs> TaskCompleted;

		#endregion

		#region TaskExecutionTrackerObserver Members

		/// <summary>
		/// A task no longer in the database is ignored. For a NonExistentResourcesTimeout, if the
		/// requested resources now exist, the tracker resets that deadline and the task keeps
		/// waiting. Otherwise the task is removed, and if this call did the removal, TaskCompleted
		/// is raised with a TimeoutException naming the task and its status.
		/// </summary>
		private void TaskTimedOut(object sender, TaskTimedOutEventArgs taskTimedOutEventArgs)
		{
			RetryTransactionException.RetryIfNecessary(
				delegate
					{
						using (var transactionScope = new TransactionScope())
						{
							var task = _taskDatabase.GetTask(taskTimedOutEventArgs.TaskId);
							if (task == null)
							{
								// Each early return still calls Complete so this scope does not
								// doom an enclosing transaction.
								transactionScope.Complete();
								return;
							}

							// Don't time out a task prematurely due to missing or insufficient resources.
							if (taskTimedOutEventArgs.TaskExecutionStatus == TaskExecutionStatus.NonExistentResourcesTimeout &&
								_taskExecutionTracker.CheckAndUpdateNonexistentResourcesTimeout(task))
							{
								transactionScope.Complete();
								return;
							}
		
							// Otherwise remove the task and inform the calling service.
							bool taskRemoved = _taskExecutionTracker.RemoveTask(taskTimedOutEventArgs.TaskId);
							
							if (!taskRemoved)
							{
								transactionScope.Complete();
								return;
							}

							var exception =
								new TimeoutException(string.Format(TaskMessages.TaskTimedOut,
																   task,
																   taskTimedOutEventArgs.TaskExecutionStatus));
							var eventArgs = new TaskCompletedEventArgs(task, exception);
							EventHelpers.FireEvent(TaskCompleted, this, eventArgs);
							
							transactionScope.Complete();
						}
					});
		}

		#endregion

	}
}
