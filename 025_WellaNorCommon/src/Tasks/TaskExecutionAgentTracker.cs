/*
 * Keeps a registry of execution agents as expiry times in the task database, each paired with a
 * handler in the resource manager. Registering creates a new id, registers its resources, and sets
 * its expiry to now plus TaskAgentExpirationTimeout, which is 15 minutes by default. Each
 * CheckAndUpdateActivityStatus call moves that expiry forward again. Each poll, every 5 minutes by
 * default, asks the database to expire agents whose time has passed and unregisters their resource
 * handlers, so an agent that stops calling in loses its handler.
 */
using System;
using System.Transactions;
using WellaNor.Common.Exceptions;

namespace WellaNor.Common.Tasks
{
    public class TaskExecutionAgentTracker : BaseTaskPollingService, ITaskExecutionAgentTracker
	{
		private readonly ITaskDatabase _taskDatabase;
		private readonly IResourceManager _resourceManager;
		private TimeSpan _pollInterval = TimeSpan.FromMinutes(5);
		private TimeSpan _taskAgentExpirationTimeout = TimeSpan.FromMinutes(15);

		public TaskExecutionAgentTracker(ITaskDatabase taskDatabase, ITimerService timerService, IResourceManager resourceManager)
			: base(timerService)
		{
			_taskDatabase = taskDatabase;
			_resourceManager = resourceManager;
		}

		public override TimeSpan PollingInterval
		{
			get { return _pollInterval; }
			set { _pollInterval = value; }
		}

		public TimeSpan TaskAgentExpirationTimeout
		{
			get { return _taskAgentExpirationTimeout; }
			set { _taskAgentExpirationTimeout = value; }
		}

		#region BaseTaskPollingService Implementation

		/// <summary>
		/// The database receives the current time and returns the ids it expired; their handlers
		/// are unregistered in the same transaction.
		/// </summary>
		protected override void Poll()
		{
			RetryTransactionException.RetryIfNecessary(delegate
				{
					using (var transactionScope = new TransactionScope())
					{
						var expiredTaskExecutionAgentIds =
							_taskDatabase.ExpireTaskExecutionAgents(TimerService.UtcNow);

						foreach (var expiredTaskExecutionAgentId in expiredTaskExecutionAgentIds)
							_resourceManager.UnregisterHandler(expiredTaskExecutionAgentId);

						transactionScope.Complete();
					}
				});
		}

		#endregion

		#region Implementation of ITaskExecutionAgentTracker

		public Guid Register(Resource[] resources)
		{
			using (var transactionScope = new TransactionScope())
			{
				// create agentId in order to avoid the insert being interrupted by another thread
				var taskExecutionAgentId = Guid.NewGuid();
				_resourceManager.RegisterHandler(taskExecutionAgentId, resources);

				_taskDatabase.UpdateTaskExecutionAgentExpiration(taskExecutionAgentId,
																 TimerService.UtcNow + TaskAgentExpirationTimeout);

				transactionScope.Complete();

				return taskExecutionAgentId;
			}
		}

		public void Unregister(Guid taskExecutionAgentId)
		{
			using (var transactionScope = new TransactionScope())
			{
				// Clear out the resource manager request first since we want to stop
				// resource requests immediately.
				_resourceManager.UnregisterHandler(taskExecutionAgentId);

                // Sets the expiry to the current time, so any later activity check for this agent
                // sees it as expired and throws.
                _taskDatabase.UpdateTaskExecutionAgentExpiration(taskExecutionAgentId, TimerService.UtcNow);

				transactionScope.Complete();
			}
		}

        /// <summary>
        /// Guid.Empty is skipped without any check. Otherwise the expiry is extended, and if the
        /// database returns an expiry at or before now, the call throws. For example, with the
        /// 15-minute timeout, a call at minute 0 asks for minute 15, and a returned expiry of
        /// minute 0 or earlier throws InvalidOperationException. The throw skips Complete, so the
        /// extension rolls back.
        /// </summary>
        public void CheckAndUpdateActivityStatus(Guid taskExecutionAgentId)
        {
            if (taskExecutionAgentId == Guid.Empty)
                return;

            using (var transactionScope = new TransactionScope())
            {
                var agentExpiration = _taskDatabase.UpdateTaskExecutionAgentExpiration(taskExecutionAgentId, TimerService.UtcNow + TaskAgentExpirationTimeout);
                if (agentExpiration <= TimerService.UtcNow)
                    throw new InvalidOperationException(string.Format(TaskMessages.TaskExecutionAgentExpired, taskExecutionAgentId));

                transactionScope.Complete();
            }
        }

        #endregion
    }
}
