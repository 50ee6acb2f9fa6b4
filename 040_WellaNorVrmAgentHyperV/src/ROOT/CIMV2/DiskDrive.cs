/*
 * Wraps Win32_DiskDrive: disks found with a query condition expose their device id, index and SCSI
 * address.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// Win32_DiskDrive: a disk of the host with its SCSI address.
    /// </summary>
    public class DiskDrive : WmiInstance
    {
        private const string ClassName = "Win32_DiskDrive";

        public DiskDrive(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public static DiskDriveCollection GetInstances(ManagementScope mgmtScope, string condition)
        {
            return new DiskDriveCollection(Query(mgmtScope, ClassName, condition));
        }

        public string DeviceID { get { return Get<string>("DeviceID"); } }

        /// <summary>
        /// Number of the disk, as diskpart selects it.
        /// </summary>
        public uint Index { get { return Get<uint>("Index"); } }

        /// <summary>
        /// Port, target id and logical unit together form the SCSI address, the same triple
        /// MountedStorageImage reports as PortNumber, TargetId and Lun, though there they are bytes
        /// and here ushorts.
        /// </summary>
        public ushort SCSIPort { get { return Get<ushort>("SCSIPort"); } }

        public ushort SCSITargetId { get { return Get<ushort>("SCSITargetId"); } }

        public ushort SCSILogicalUnit { get { return Get<ushort>("SCSILogicalUnit"); } }

        public class DiskDriveCollection : WmiInstanceCollection<DiskDrive>
        {
            internal DiskDriveCollection(ManagementObjectCollection collection)
                : base(collection, item => new DiskDrive(item))
            {
            }
        }
    }
}
