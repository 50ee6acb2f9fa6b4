/*
 * Looks up a storage pool's identity in the request's cache and exposes it through
 * StoragePoolIdentity once ExecuteImpl has run.
 */
using System;
using WellaNor.Repository.Tracking;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetStoragePoolIdentityRequest : HyperVQueryRequest<HyperVGetStoragePoolIdentityRequestData>
    {
        private string _storagePoolIdentity;

        public string StoragePoolIdentity
        {
            get
            {
                return _storagePoolIdentity;
            }
        }

        public HyperVGetStoragePoolIdentityRequest(HyperVGetStoragePoolIdentityRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            // Only the pool named "default" is accepted. Any other name throws ArgumentException
            // before the cache is read.
            if (RequestData.StoragePoolName != "default")
            {
                throw new ArgumentException();
            }
            _storagePoolIdentity = RequestData.StoragePoolIdentityCache[RequestData.StoragePoolName];
        }

    }
}
