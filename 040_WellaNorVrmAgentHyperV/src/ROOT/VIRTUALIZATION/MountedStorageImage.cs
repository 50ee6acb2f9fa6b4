/*
 * Wraps Msvm_MountedStorageImage. Images found with a query condition give their file path and the
 * SCSI port, target and LUN the host assigned, and each image can be unmounted.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_MountedStorageImage: a disk image mounted on the host, with the SCSI address it got.
    /// </summary>
    public class MountedStorageImage : WmiInstance
    {
        private const string ClassName = "Msvm_MountedStorageImage";

        public MountedStorageImage(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public static MountedStorageImageCollection GetInstances(ManagementScope mgmtScope, string condition)
        {
            return new MountedStorageImageCollection(Query(mgmtScope, ClassName, condition));
        }

        /// <summary>
        /// Path of the image file.
        /// </summary>
        public string Name { get { return Get<string>("Name"); } }

        /// <summary>
        /// These three bytes are the mounted image's SCSI address, which can be matched against a
        /// DiskDrive's SCSIPort, SCSITargetId and SCSILogicalUnit.
        /// </summary>
        public byte PortNumber { get { return Get<byte>("PortNumber"); } }

        public byte TargetId { get { return Get<byte>("TargetId"); } }

        public byte Lun { get { return Get<byte>("Lun"); } }

        /// <summary>
        /// Returns the numeric result of the WMI Unmount call for the caller to check.
        /// </summary>
        public uint Unmount()
        {
            return InvokeMethod("Unmount");
        }

        public class MountedStorageImageCollection : WmiInstanceCollection<MountedStorageImage>
        {
            internal MountedStorageImageCollection(ManagementObjectCollection collection)
                : base(collection, item => new MountedStorageImage(item))
            {
            }
        }
    }
}
