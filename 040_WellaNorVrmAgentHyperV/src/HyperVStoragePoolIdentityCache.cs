/*
 * Indexes storage pools by name at construction. Lookups return a pool's identity, or the path of
 * its first disk as the directory for VHD files.
 */
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVStoragePoolIdentityCache
    {
        private Dictionary<string, StoragePool> _nameToStoragePoolIdentityMap =
            new Dictionary<string, StoragePool>();

        public HyperVStoragePoolIdentityCache(ManagementObjectCollection<StoragePool> storagePools)
        {
            foreach (StoragePool storagePool in storagePools)
            {
                // A duplicate pool name keeps the last pool enumerated.
                _nameToStoragePoolIdentityMap[storagePool.Name] = storagePool;
            }
        }

        public string this[string name] => _nameToStoragePoolIdentityMap[name].Identity;

        public string GetStoragePoolVhdDirectory(string name)
        {
            // Fails when the name is unknown or the pool has no disks.
            return _nameToStoragePoolIdentityMap[name].Disks[0].Path;
        }
    }
}
