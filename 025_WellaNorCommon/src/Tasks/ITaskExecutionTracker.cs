/*
 * Declares tracking of submitted tasks. It covers adding, removing and marking them as executing,
 * refreshing their activity, checking the nonexistent-resources timeout, and raising TaskTimedOut
 * when a tracked task times out.
 */
using WellaNor.Common.Tasks;
using System;

namespace WellaNor.Common.Tasks
{
    public interface ITaskExecutionTracker : ITaskService
    {
        void AddTask(ITask task);
        bool RemoveTask(Guid taskId);
        void MarkTaskAsExecuting(ITask task);

        void UpdateTaskActivityStatus(Guid taskId);

        /// <summary>
        /// Check and update the nonexistent resources timeout.
        /// </summary>
        /// 
        /// <returns>
        /// A boolean value indicating whether the task has timed out due to
        /// nonexistent resources.
        /// </returns>
        bool CheckAndUpdateNonexistentResourcesTimeout(ITask task);

        event EventHandler<TaskTimedOutEventArgs> TaskTimedOut;
    }
}
