using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Describes one disk to partition; when DiskSizeMB is 0 and no WMI lookup is asked for,
    /// partition script creation fails.
    /// </summary>
    public class GuestDisk
    {
        /// <summary>
        /// What % of the disk should this disk be. This is not the disk size. 
        /// </summary>
        public double Percent { get; set; }
        public FileSystemType Filesystem { get; set; }
        public string Label { get; set; }
        public bool Active { get; set; }
        public int DiskSizeGB { get; set; }
        public UInt32 DiskSizeMB { get; set; }
        /// <summary>
        /// Derived from DiskSizeMB and Percent by CreatePartitionScript, e.g. 40960 MB at 25% gives
        /// 10240.
        /// </summary>
        public UInt32 PartitionSizeMb { get; set; }
        public DiskDriveLetter DriveLetter { get; set; }
        public int ID { get; set; }
        public GuestDiskType DiskBackingType { get; set; }
        /// <summary>
        /// String representation of how diskpart would "select" an already made partition 
        /// </summary>
        public string ParentPath { get; set; }
    }

}
