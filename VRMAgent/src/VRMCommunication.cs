using System;
using System.ServiceModel;
using WellaNor.Common.WorkItems;
using WellaNor.VMPS.Contracts;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Serializers;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent.Core
{
    /// <summary>
    /// The agent's link to the manager's proxy-agent service (IVMPSProxyAgent at vrmUrl), in 017's
    /// message forms. Each call goes on a channel of its own: a channel of Mono's WCF client hangs
    /// when a call ends while another one is under way on it, and the agent's fetches and reports
    /// overlap.
    /// </summary>
    public class VRMCommunication : IVRMCommunication
    {
        private readonly EndpointAddress _address;
        private readonly BasicHttpBinding _binding;

        public VRMCommunication(string vrmUrl)
        {
            _address = new EndpointAddress(vrmUrl);
            _binding = new BasicHttpBinding(_address.Uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
        }

        /// <summary>
        /// The next work item for the agent; null when the manager has none.
        /// </summary>
        public WorkItem GetWorkitem(string AgentName)
        {
            var message = Call(proxy => proxy.GetWorkItem(AgentName));
            WorkItem workItem = null;
            WorkItemMessageSerializer.Deserialize(ref workItem, string.IsNullOrEmpty(message) ? null : message);
            return workItem;
        }

        public void SendWorkitemResponse(WorkItemResponse workItemResponse)
        {
            Call(proxy => { proxy.WorkItemComplete(WorkItemResponseSerializer.Serialize(workItemResponse)); return true; });
        }

        public void SendPingResponse(PingReport report)
        {
            Call(proxy => { proxy.SendPingResponse(PingReportSerializer.Serialize(report)); return true; });
        }

        /// <summary>
        /// The manager's view of the host or cluster; null when it holds none.
        /// </summary>
        public StateReport GetStateReport(string hostname)
        {
            return StateReportSerializer.Deserialize(hostname, Call(proxy => proxy.GetHostStatus(hostname)));
        }

        public void SendStateReport(StateReport report)
        {
            Call(proxy => { proxy.SendHostUpdate(StateReportSerializer.Serialize(report)); return true; });
        }

        public string[] GetHostsManagedByAgent(string proxyAgentId)
        {
            return Call(proxy => proxy.GetHostsManagedByAgent(proxyAgentId));
        }

        private T Call<T>(Func<IVMPSProxyAgent, T> call)
        {
            // A factory per call: Mono's channel, aborted, takes its factory down with it.
            var factory = new ChannelFactory<IVMPSProxyAgent>(_binding, _address);
            try
            {
                return call(factory.CreateChannel());
            }
            finally
            {
                factory.Abort();
            }
        }
    }
}
