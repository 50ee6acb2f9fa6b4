/*
 * Declares a startable service that accepts tasks and raises TaskCompleted.
 */
using System;

namespace WellaNor.Common.Tasks
{
    public interface ITaskExecutionService : ITaskService
    {
        void SubmitTask(ITask task);

        event EventHandler<TaskCompletedEventArgs> TaskCompleted;
    }
}
