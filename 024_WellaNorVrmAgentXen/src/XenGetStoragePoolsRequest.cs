/*
 * Turns every Xen storage repository into a StoragePool with size, usage, sharing, type, parent
 * identity and its existing disks, collected in StoragePools. The steps in CreateStoragePoolFromSR
 * depend on their order: the NFS export path is read only after the type is known. Shared pools
 * take the Xen pool as parent. Unshared pools take the host found through the first physical block
 * device their SR lists.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    using System;
    using _VRM = XenAPI;

    public class XenGetStoragePoolsRequest : XenQueryRequest<XenGetStoragePoolsRequestData>
    {
        #region Accessors

        public ManagementObjectCollection<StoragePool> StoragePools
        {
            get
            {
                return _storagePools;
            }
        }
        private readonly ManagementObjectCollection<StoragePool> _storagePools = new ManagementObjectCollection<StoragePool>();

        #endregion

        #region Constructors

        public XenGetStoragePoolsRequest(XenGetStoragePoolsRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData) { }

        #endregion

        #region Overrides

        private void AddPreExistingDisksToStoragePool(StoragePool pool, _VRM.SR sr)
        {
            foreach (var vdiRef in sr.VDIs)
            {
                var vdi = _VRM.VDI.get_record(Session, vdiRef.ServerOpaqueRef);

                // read_only true gives ReadOnly; every pre-existing disk is marked non-bootable
                // here.
                DiskMode diskMode = vdi.read_only ? DiskMode.ReadOnly : DiskMode.ReadWrite;

                var disk = new Disk(vdi.name_label, vdi.name_description, (ulong)vdi.virtual_size, diskMode, BootableType.NonBootable)
                {
                    Identity = vdi.uuid, 
                    ParentIdentity = sr.uuid
                };

                pool.Disks.Add(disk);
            }
        }

        private void SetParentIdentityOfStoragePool(_VRM.SR sr, StoragePool storagePool)
        {
            if (storagePool.IsShared)
            {
                storagePool.ParentIdentity = RequestData.PoolIdentity;
            }
            else
            {
                storagePool.Description = sr.name_description;
                // Only the first PBD is used. Its uuid must be a key in the mapping or the indexer
                // throws KeyNotFoundException, and an SR with no PBDs leaves ParentIdentity
                // unchanged.
                foreach (var pbdRef in sr.PBDs)
                {
                    var pbd = _VRM.PBD.get_record(Session, pbdRef);
                    storagePool.ParentIdentity = RequestData.PhysicalBlockDeviceToHostIdentityMapping[pbd.uuid];
                    break;
                }
            }
        }

        private void SetStoragePoolType(_VRM.SR sr, StoragePool storagePool)
        {
            try
            {
                // Matches the SR type string to a StoragePoolType name ignoring case, e.g. "nfs"
                // gives NFS; a null or unmatched string throws and falls back to Unknown.
                storagePool.StoragePoolType = (StoragePoolType)Enum.Parse(typeof(StoragePoolType), sr.type, ignoreCase: true);
            }
            catch (Exception)
            {
                storagePool.StoragePoolType = StoragePoolType.Unknown;
            }
        }

        private void CreateStoragePoolFromSR(_VRM.SR sr)
        {
            StoragePool storagePool = new StoragePool(sr.name_label, sr.name_description)
            {
                Identity = sr.uuid, 
                Size = sr.physical_size, 
                Used = sr.physical_utilisation, 
                IsShared = sr.shared
            };

            SetIsCarvable(sr, storagePool);
            SetStoragePoolType(sr, storagePool);

            // determine the share name if NFS
            if (storagePool.StoragePoolType == StoragePoolType.NFS)
            {
                // Runs after SetStoragePoolType, because the check above needs the parsed type. It
                // also runs before SetParentIdentityOfStoragePool, which can rewrite Description
                // for unshared pools.
                storagePool.NameInStorageArray = GetExportPath(storagePool);
            }

            SetParentIdentityOfStoragePool(sr, storagePool);
            CallActionAndIgnoreHandleInvalid(() => AddPreExistingDisksToStoragePool(storagePool, sr));

            StoragePools.Add(storagePool);
        }

        private void SetIsCarvable(XenAPI.SR sr, StoragePool storagePool)
        {
            switch (sr.type)
            {
                // Only iso and udev repositories are marked non-carvable; every other type keeps
                // the pool's existing IsCarvable value.
                case "iso":
                case "udev":
                    storagePool.IsCarvable = false;
                    break;
            }
        }

        /// <summary>
        /// Supports UNC paths only.  /mnt/{uuid}/hostname:UNC_Path will be parsed and the :UNC_Path will be returned.
        /// </summary>
        private string GetExportPath(StoragePool storagePool)
        {
            // The path starts after the first ':' and ends before the first ']'. E.g. in
            // Description "x [h:/p]", ':' is at 4 and ']' at 7, giving start 5, length 2 and "/p".
            var remotePathStartIndex = storagePool.Description.IndexOf(':') + 1; // not found, add 1 to zero based to get 0
            var remotePathLength = storagePool.Description.IndexOf(']') - storagePool.Description.IndexOf(':') - 1;
            var remotePathFound = remotePathStartIndex > 0;
            // A missing ':' gives start 0, and a missing or earlier ']' gives a negative length;
            // either case returns null.
            var remotePathEndIsFound = remotePathLength >= 0 && (remotePathStartIndex + remotePathLength) < (storagePool.Description.Length);

            if (remotePathFound && remotePathEndIsFound)
            {
                return storagePool.Description.Substring(remotePathStartIndex, remotePathLength);
            }

            return null;
        }

        protected override void ExecuteImpl()
        {
            foreach (var record in _VRM.SR.get_all_records(Session))
            {
                CreateStoragePoolFromSR(record.Value);
            }
        }

        #endregion
    }
}
