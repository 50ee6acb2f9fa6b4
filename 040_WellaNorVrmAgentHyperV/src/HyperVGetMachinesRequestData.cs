/*
 * Request data for the machine query: the endpoint goes to the base, and a storage pool identity
 * cache and a host collection are kept alongside it. HyperVGetMachinesRequest looks up every
 * disk's ParentIdentity in this cache under the key "default". Both references are stored as
 * given, without null checks.
 */
using System.IO;
using System.Management;

using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.HyperV;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;
using FileInfo=System.IO.FileInfo;
using Thread=System.Threading.Thread;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetMachinesRequestData : HypervisorGetMachinesRequestData
    {
        private readonly ManagementObjectCollection<Host> _hosts;

        public ManagementObjectCollection<Host> Hosts
        {
            get
            {
                return _hosts;
            }
        }

        private readonly HyperVStoragePoolIdentityCache _storagePoolIdentityCache;

        public HyperVStoragePoolIdentityCache StoragePoolIdentityCache
        {
            get
            {
                return _storagePoolIdentityCache;
            }
        }

        public HyperVGetMachinesRequestData(ManagementEndpoint managementEndpoint, HyperVStoragePoolIdentityCache storagePoolIdentityCache, ManagementObjectCollection<Host> hosts)
            : base(managementEndpoint)
        {
            _storagePoolIdentityCache = storagePoolIdentityCache;
            _hosts = hosts;
        }
    }
}
