/*
 * Request data for the template query, identical to the machine query's data; it passes the
 * endpoint, storage pool identity cache and hosts straight to that base.
 */
using WellaNor.Repository.Tracking;

using WellaNor.Vrm.Agent.HyperV;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetTemplatesRequestData : HyperVGetMachinesRequestData
    {
        public HyperVGetTemplatesRequestData(ManagementEndpoint managementEndpoint, HyperVStoragePoolIdentityCache storagePoolIdentityCache, ManagementObjectCollection<Host> hosts)
            : base(managementEndpoint, storagePoolIdentityCache, hosts)
        {
        }
    }
}
