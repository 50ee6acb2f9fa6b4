/*
 * Reports one storage pool named "default", built from the volume that holds the image service's
 * default hard disk directory. ExecuteImpl reads all volumes through the CIMV2 scope,
 * RegisterDefaultStoragePool picks the longest volume name that is a prefix of that directory, and
 * AddDiskToStoragePools turns each volume with that name into a Disk inside a StoragePool. The
 * volumes are disposed once the pool has been built.
 */
using System;
using System.IO;

using WellaNor.Vrm.Agent.HyperV;
using CimVolume=WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2.Volume;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetStoragePoolsRequest : HyperVQueryRequest<HyperVGetStoragePoolsRequestData>
    {
        public ManagementObjectCollection<StoragePool> StoragePools
        {
            get
            {
                return _storagePools;
            }
        }

        private readonly ManagementObjectCollection<StoragePool> _storagePools = new ManagementObjectCollection<StoragePool>();

        public HyperVGetStoragePoolsRequest(HyperVGetStoragePoolsRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            // The cast to EnumerationOptions selects the GetInstances overload that takes options,
            // and null passes none.
            var volumes = CimVolume.GetInstances(GetCommonInformationModelManagementScope(RequestData.ManagementEndpoint), (System.Management.EnumerationOptions)null);

            RegisterDefaultStoragePool(volumes);

            foreach (CimVolume volume in volumes)
            {
                volume.Dispose();
            }
        }

        /// <summary>
        /// Compares names without regard to case, so "c:\\" matches a volume named "C:\\".
        /// </summary>
        private bool IsNameOfVolume(CimVolume.VolumeCollection collection, string volumeName)
        {
            foreach (var volume in collection)
            {
                string name = volume.Name;
                if (String.Equals(name, volumeName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every volume whose name matches gets its own disk and pool, so duplicate names give
        /// duplicate pools and no match adds nothing. Disk Identity, disk ParentIdentity and pool
        /// Identity are all the volume's DeviceID, and Used is Capacity minus FreeSpace, for
        /// example 500 GB with 200 GB free gives 300 GB.
        /// </summary>
        private void AddDiskToStoragePools(CimVolume.VolumeCollection collection, string volumeName, string storagePoolName, string storagePoolPath)
        {
            Disk disk = null;
            StoragePool storagePool = null;
            foreach (var volume in collection)
            {
                if (String.Equals(volume.Name, volumeName, StringComparison.OrdinalIgnoreCase))
                {
                    var volumeDisk = new Disk(
                        name: volume.Name,
                        description: volume.Description,
                        sizeInBytes: volume.Capacity,
                        diskMode: DiskMode.Persistent, // Default
                        bootableType: BootableType.MachineRoot);

                    volumeDisk.Identity = volume.DeviceID;
                    volumeDisk.ParentIdentity = volume.DeviceID;

                    // The disk path is the default hard disk directory rather than the volume
                    // root.
                    volumeDisk.Path = storagePoolPath;

                    disk = volumeDisk;

                    var storagePoolInstance = new StoragePool(storagePoolName, volume.Description);
                    storagePoolInstance.Identity = disk.Identity;
                    storagePoolInstance.Size = (long)volume.Capacity;
                    storagePoolInstance.Used = (long)(volume.Capacity - volume.FreeSpace);
                    storagePoolInstance.StoragePoolType = StoragePoolType.VMMStoragePool;

                    storagePool = storagePoolInstance;

                    storagePool.Disks.Add(disk);
                    StoragePools.Add(storagePool);
                }
            }
        }

        /// <summary>
        /// Splits on the platform separator and keeps empty parts, so a trailing separator gives a
        /// trailing empty component.
        /// </summary>
        private System.Collections.Generic.List<string> GetPathComponents(string path)
        {
            var pathComponents = new System.Collections.Generic.List<string>();
            foreach (var pathComponent in path.Split(Path.DirectorySeparatorChar))
            {
                pathComponents.Add(pathComponent);
            }
            return pathComponents;
        }

        /// <summary>
        /// For "C:\\Users\\Public\\Hyper-V" the prefixes tried are "C:\\", "C:\\Users\\",
        /// "C:\\Users\\Public\\" and "C:\\Users\\Public\\Hyper-V\\". The loop keeps the last match,
        /// so a volume mounted at "C:\\Users\\" wins over "C:\\".
        /// </summary>
        private void RegisterDefaultStoragePool(CimVolume.VolumeCollection collection)
        {
            var directory = ImageService.DefaultHardDiskDirectory;
            var pathComponents = GetPathComponents(directory);
            
            // Find the closest matching Volume path that we can add our Disk/Storage Pool to.

            string closestVolume = null;
            for (int pathComponentIndex = 0; pathComponentIndex < pathComponents.Count; pathComponentIndex++)
            {
                var pathPrefix = string.Join(Path.DirectorySeparatorChar.ToString(),
                                         pathComponents.ToArray(),
                                         0,
                                         pathComponentIndex + 1);
                pathPrefix = pathPrefix + Path.DirectorySeparatorChar;
                if (IsNameOfVolume(collection, pathPrefix))
                {
                    closestVolume = pathPrefix;
                }
            }
            // If no prefix matched, closestVolume is null and a volume matches only if its Name is
            // also null, so normally no pool is added.
            AddDiskToStoragePools(collection, volumeName: closestVolume, storagePoolName: "default", storagePoolPath: directory);
        }
    }
}
