/*
 * Declares a startable reporter that keeps a set of task ids for one agent id.
 */
using System;

namespace WellaNor.Common.Tasks
{
    public interface IRunningTaskReporter
    {
        void Start();
        void Stop();

        Guid AgentId { get; set; }

        void AddTaskId(Guid taskId);
        void RemoveTaskId(Guid taskId);
    }
}
