/*
 * Storage pool identity request data that adds a HyperVStoragePoolIdentityCache to the endpoint
 * and pool name kept by its base. The cache is exposed by reference, and it is the same type the
 * machine query uses to look up disk parent identities.
 */
using WellaNor.Vrm.Agent.HyperV;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetStoragePoolIdentityRequestData : HypervisorGetStoragePoolIdentityRequestData
    {
        private readonly HyperVStoragePoolIdentityCache _storagePoolIdentityCache;

        public HyperVStoragePoolIdentityCache StoragePoolIdentityCache
        {
            get
            {
                return _storagePoolIdentityCache;
            }
        }

        public HyperVGetStoragePoolIdentityRequestData(ManagementEndpoint managementEndpoint, string storagePoolName, HyperVStoragePoolIdentityCache storagePoolIdentityCache)
            : base(managementEndpoint, storagePoolName)
        {
            _storagePoolIdentityCache = storagePoolIdentityCache;
        }
    }
}
