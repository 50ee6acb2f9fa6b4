/*
 * Wraps Win32_Volume: GetInstances enumerates every volume in the scope, and each volume exposes
 * its mount point, description, device id and sizes.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// Win32_Volume: a volume of the host; Name is its mount point, e.g. "C:\".
    /// </summary>
    public class Volume : WmiInstance
    {
        private const string ClassName = "Win32_Volume";

        public Volume(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public static VolumeCollection GetInstances(ManagementScope mgmtScope, EnumerationOptions enumOptions)
        {
            return new VolumeCollection(Query(mgmtScope, ClassName, enumOptions));
        }

        public string Name { get { return Get<string>("Name"); } }

        public string Description { get { return Get<string>("Description"); } }

        public string DeviceID { get { return Get<string>("DeviceID"); } }

        /// <summary>
        /// Capacity and FreeSpace are byte counts, and used space is their difference; for example,
        /// 500 GB capacity with 120 GB free leaves 380 GB used.
        /// </summary>
        public ulong Capacity { get { return Get<ulong>("Capacity"); } }

        public ulong FreeSpace { get { return Get<ulong>("FreeSpace"); } }

        public class VolumeCollection : WmiInstanceCollection<Volume>
        {
            internal VolumeCollection(ManagementObjectCollection collection)
                : base(collection, item => new Volume(item))
            {
            }
        }
    }
}
