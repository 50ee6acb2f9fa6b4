/*
 * Request data for the storage pool query, passing only the management endpoint to its base.
 */
using WellaNor.Vrm.Agent.HyperV;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetStoragePoolsRequestData : HypervisorGetStoragePoolsRequestData
    {
        public HyperVGetStoragePoolsRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }
}
