/*
 * Hyper-V request data for the ISO identity lookup, passing the endpoint, storage pool name and
 * image name to its base unchanged.
 */
using WellaNor.Vrm.Agent.HyperV;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetIsoIdentityRequestData : HypervisorGetIsoIdentityRequestData
    {
        public HyperVGetIsoIdentityRequestData(ManagementEndpoint managementEndpoint, string isoStoragePoolName, string isoImageName)
            : base(managementEndpoint, isoStoragePoolName, isoImageName)
        {
        }
    }
}
