/*
 * Declares a startable source that raises TaskAvailable for one agent id.
 */
using System;

namespace WellaNor.Common.Tasks
{
    public interface ITaskFetcher
    {
        void Start();
        void Stop();

        Guid AgentId { get; set; }

        event EventHandler<TaskEventArgs> TaskAvailable;
    }
}
