/*
 * Contract for every VRM agent: it receives a name-to-object configuration, checks it, accepts
 * resources, exposes an id and answers each WorkItem with a WorkItemResponse.
 */
using System.Collections.Generic;
using WellaNor.Common.WorkItems;
using WellaNor.Common.Tasks;
using WellaNor.Generic.Messaging.Model;

namespace WellaNor.Vrm.Agent.Common.Contracts
{
    public interface IVRMAgent
    {
        WorkItemResponse ProcessWorkitem(WorkItem workItem);
        bool CheckConfigurationSanity();
        void ReceiveConfiguration(Dictionary<string, object> Configuration);

        string AgentId { get; }

        void AddResources(List<Resource> resources);
    }
}
