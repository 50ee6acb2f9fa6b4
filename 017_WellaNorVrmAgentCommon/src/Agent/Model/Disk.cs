namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// A virtual disk of a machine, or a disk image held in a storage pool.
    /// </summary>
    public class Disk : BaseManagementAgentObject
    {
        public Disk()
        {
            Type = DiskType.Disk;
            BootableType = BootableType.NonBootable;
        }

        public Disk(string name, string description, ulong sizeInBytes, DiskMode diskMode, BootableType bootableType)
            : base(name, description)
        {
            Type = DiskType.Disk;
            SizeInBytes = sizeInBytes;
            Mode = diskMode;
            BootableType = bootableType;
        }

        public ulong SizeInBytes { get; set; }

        public DiskMode Mode { get; set; }

        public DiskType Type { get; set; }

        public BootableType BootableType { get; set; }

        /// <summary>
        /// Name of the storage pool the disk is (to be) placed on.
        /// </summary>
        public string StoragePoolName { get; set; }

        /// <summary>
        /// Name of the storage the hypervisor reports for the disk, when it differs from the pool.
        /// </summary>
        public string StorageName { get; set; }

        /// <summary>
        /// File of the disk inside its storage pool.
        /// </summary>
        public string Path { get; set; }

        public ulong UsedSizeInBytes { get; set; }

        public string DeviceId { get; set; }

        public bool IsFixed { get; set; }
    }

    /// <summary>
    /// A CD drive; when a disc is inserted it names the ISO image and the pool holding it.
    /// </summary>
    public class CdRom : Disk
    {
        public CdRom()
        {
            Type = DiskType.CdRom;
            Mode = DiskMode.ReadOnly;
        }

        public CdRom(string name, string description, ulong sizeInBytes)
            : base(name, description, sizeInBytes, DiskMode.ReadOnly, BootableType.NonBootable)
        {
            Type = DiskType.CdRom;
        }

        public string IsoImageName { get; set; }

        public bool IsCdInserted { get; set; }
    }
}
