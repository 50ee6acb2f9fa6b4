/*
 * Ping request typed to Hyper-V hypervisor data, forwarding hostname and data to its base.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVPingRequest : HypervisorPingRequest<HyperVHypervisorData>
    {
        public HyperVPingRequest(string hostname, HyperVHypervisorData hypervisorData) : base(hostname, hypervisorData)
        {
        }
    }
}
