/*
 * Request data for the network query, adding nothing to its base beyond passing the management
 * endpoint through.
 */
using System.Management;

using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.HyperV;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetNetworksRequestData : HypervisorGetNetworksRequestData
    {
        public HyperVGetNetworksRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }
}
