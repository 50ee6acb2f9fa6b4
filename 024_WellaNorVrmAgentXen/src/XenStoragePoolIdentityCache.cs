/*
 * Indexes storage pools by name so callers can turn a pool name into its pool or identity; an
 * unknown name throws ArgumentException with a formatted message.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenStoragePoolIdentityCache
    {
        public string this[string storagePoolName]
        {
            get { return GetStoragePoolByName(storagePoolName).Identity; }
        }

        public StoragePool GetStoragePoolByName(string storagePoolName)
        {
            if (!_nameStoragePoolMap.ContainsKey(storagePoolName))
            {
                var message = string.Format(Resource.StoragePoolNameDoesNotExist, storagePoolName);
                throw new ArgumentException(message);
            }
            return _nameStoragePoolMap[storagePoolName];
        }

        private readonly Dictionary<string, StoragePool> _nameStoragePoolMap = new Dictionary<string, StoragePool>();

        public XenStoragePoolIdentityCache(ManagementObjectCollection<StoragePool> storagePools)
        {
            foreach (var storagePool in storagePools)
            {
                // A later pool with a duplicate name overwrites the earlier one, so the last wins;
                // a null name throws.
                _nameStoragePoolMap[storagePool.Name] = storagePool;
            }
        }
    }
}
