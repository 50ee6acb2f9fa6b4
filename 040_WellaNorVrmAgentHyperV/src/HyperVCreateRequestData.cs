/*
 * Carries the machine to create together with two lookup caches. One maps network names to virtual
 * switch identities; the other maps storage pool names to identities and also gives each pool's
 * VHD directory. Both are fixed at construction and read by HyperVCreateRequest and its clone
 * subclass.
 */
using System.Net.NetworkInformation;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVCreateRequestData : HypervisorCreateRequestData<HyperVVirtualMachine>
    {
        private readonly HyperVNetworkIdentityCache _networkIdentityCache;

        private readonly HyperVStoragePoolIdentityCache _storagePoolIdentityCache;

        public HyperVNetworkIdentityCache NetworkIdentityCache
        {
            get
            {
                return _networkIdentityCache;
            }
        }
        
        public HyperVStoragePoolIdentityCache StoragePoolIdentityCache
        {
            get
            {
                return _storagePoolIdentityCache;
            }
        }

        public HyperVCreateRequestData(HyperVVirtualMachine machine, HyperVNetworkIdentityCache networkIdentityCache, HyperVStoragePoolIdentityCache storagePoolIdentityCache)
            : base(machine)
        {
            _networkIdentityCache = networkIdentityCache;
            _storagePoolIdentityCache = storagePoolIdentityCache;
        }
    }
}
