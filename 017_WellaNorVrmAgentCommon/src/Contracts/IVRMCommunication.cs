/*
 * Agent-side channel: fetch work items by agent name, send responses and ping or state reports,
 * read a host's state report, and list the hosts a proxy agent manages.
 */
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Model;

namespace WellaNor.Vrm.Agent.Common.Contracts
{
    public interface IVRMCommunication
    {
        WorkItem GetWorkitem(string AgentName);
        void SendWorkitemResponse(WorkItemResponse workItemResponse);
        void SendPingResponse(PingReport report);
        StateReport GetStateReport(string hostname);
        void SendStateReport(StateReport report);
        string[] GetHostsManagedByAgent(string proxyAgentId);
    }
}
