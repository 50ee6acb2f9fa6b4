/*
 * Lists the Hyper-V virtual switches and records each one as a Network, using the switch's
 * ElementName and Description, with the switch Name as its Identity. Each switch is disposed right
 * after its values are copied, so only the Network objects outlive ExecuteImpl. Networks is empty
 * until ExecuteImpl runs.
 */
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.HyperV;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetNetworksRequest : HyperVQueryRequest<HyperVGetNetworksRequestData>
    {
        public ManagementObjectCollection<Network> Networks
        {
            get
            {
                return _networks;
            }
        }

        private readonly ManagementObjectCollection<Network> _networks = new ManagementObjectCollection<Network>();

        public HyperVGetNetworksRequest(HyperVGetNetworksRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            // The explicit VirtualSwitch type in foreach casts each item the service returns.
            foreach (VirtualSwitch virtualSwitch in VirtualNetworkService.GetVirtualSwitches())
            {
                var network = new Network(virtualSwitch.ElementName, virtualSwitch.Description);
                network.Identity = virtualSwitch.Name;

                Networks.Add(network);

                virtualSwitch.Dispose();
            }
        }
    }
}
