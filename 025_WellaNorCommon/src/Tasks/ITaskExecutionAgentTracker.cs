/*
 * Declares agent registration that returns an agent id, unregistration by that id, and a per-agent
 * activity check.
 */
using WellaNor.Common.Tasks;
using System;
using System.ServiceModel;

namespace WellaNor.Common.Tasks
{
    public interface ITaskExecutionAgentTracker : ITaskService
    {
        Guid Register(Resource[] resources);
        void Unregister(Guid taskExecutionAgentId);

        void CheckAndUpdateActivityStatus(Guid taskExecutionAgentId);
    }
}
