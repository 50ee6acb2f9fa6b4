/*
 * Declares the persistence contract for tasks and their execution agents. It covers storing and
 * removing tasks with optional timeouts, updating their deadlines and status, reading them back,
 * and finding agents and tasks that have expired at a given UTC time.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Common.Tasks
{
    public interface ITaskDatabase
    {
        /// <summary>
        /// Returns the ids of agents that have expired as of the given UTC time.
        /// </summary>
        IEnumerable<Guid> ExpireTaskExecutionAgents(DateTime currentDateTimeUtc);

        /// <summary>
        /// Update the expiration datetime of the specified task execution agent.
        /// </summary>
        /// <param name="taskExecutionAgentId">
        /// The task execution agent unique identifier.
        /// </param>
        /// <param name="expirationDateTimeUtc">
        /// The new expiration date and time.
        /// </param>
        /// <returns>
        /// The previous expiration date and time.
        /// </returns>
        DateTime UpdateTaskExecutionAgentExpiration(Guid taskExecutionAgentId, DateTime expirationDateTimeUtc);
        
        Dictionary<Guid, TaskExecutionStatus>  GetExpiredTasks(DateTime currentDateTimeUtc);

        /// <summary>
        /// taskId travels separately from the task object, and either timeout may be null.
        /// </summary>
        void AddTask(ITask task, Guid taskId, DateTime? idleTimeout, DateTime? nonexistentResourcesTimeout);
        /// <summary>
        /// The bool tells callers whether a task was actually removed.
        /// </summary>
        bool RemoveTask(Guid taskId);

        /// <summary>
        /// Used by http-based task service for nonexistent resources timeout to preserve backward
        /// compatibility.
        /// </summary>
        void UpdateTaskNonExistentResourcesTimeout(Guid taskId, DateTime? nonexistentResourcesTimeout);
        void UpdateTaskExecutionTimeout(Guid taskId, DateTime? executionTimeout);
        void UpdateTaskStatusUpdateTimeout(Guid taskId, DateTime? statusUpdateTimeout);
        void UpdateTaskStatus(Guid taskId, TaskExecutionStatus status);
        ITask GetTask(Guid taskId);
       }
}
