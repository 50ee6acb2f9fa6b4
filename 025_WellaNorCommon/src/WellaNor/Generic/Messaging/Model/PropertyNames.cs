/*
 * Lists the common attribute names read and written on collected objects, from names and capacity
 * to CPU, memory, state, time stamps and average usage metrics. CollectedObject matches names with
 * case-sensitive Equals, so each constant must be used as written, including the lowercase and
 * dotted forms.
 */
using System;

namespace WellaNor.Generic.Messaging.Model
{
    public class PropertyNames
    {
        public const string Name = "Name";
        public const string DnsName = "DNSName";
        public const string UsedSpaceInGB = "UsedSpaceInGB";
        public const string Capacity = "Capacity";

        public const string FreeCapacity = "FreeCapacity";
        public const string UsedCapacity = "UsedCapacity";
        public const string SourceImage = "SourceImage";
        public const string Type = "Type";
        public const string IsFileLevelCloningEnabled = "IsFileLevelCloningEnabled";

        public const string DeviceID = "DeviceID";
        public const string NameInStorageArray = "NameInStorageArray";
        public const string VolumeSaving = "VolumeSaving";

        public const string IsFixed = "IsFixed";
        public const string IsHAEnabled = "IsHAEnabled";
        public const string IsDRSEnabled = "IsDRSEnabled";
        public const string ClusterName = "ClusterName";
        public const string IsCluster = "IsCluster";

        public const string OSName = "OSName";
        public const string OSVersion = "OSVersion";

        public const string CpuSpeed = "CpuSpeed";
        public const string CpuType = "CpuType";

        public const string Memory = "Memory";
        public const string Model = "Model";
        public const string Identity = "Identity";
        public const string Vendor = "Vendor";

        public const string CPUs = "CPUs";
        public const string IsHyperthreading = "IsHyperthreading";
        public const string IsMoveEnabled = "IsMoveEnabled";

        public const string IsTemplate = "IsTemplate";
        public const string IsTpmEnabled = "IsTpmEnabled";

        /// <summary>
        /// Same text as HostPropertyNames.Name.
        /// </summary>
        public const string HostName = "HostName";
        public const string GuestFamily = "GuestFamily";
        public const string IsVRMManaged = "IsVRMManaged";
        /// <summary>
        /// Holds "State", while VMPropertyNames.State holds "Status", so the two constants name
        /// different attributes.
        /// </summary>
        public const string State = "State";

        public const string ResourcePoolName = "ResourcePoolName";
        public const string VMStoragePath = "VMStoragePath";
        public const string StoragePoolName = "StoragePoolName";
        public const string DataStore = "DataStore";

        //Common time properties
        public const string LastPowerOnDate = "PowerOnDate";
        /// <summary>
        /// The stored text leaves out the Last prefix of the member name, here and in
        /// LastPowerOnDate above.
        /// </summary>
        public const string LastPowerOffDate = "PowerOffDate";
        public const string CreatedDate = "CreatedDate";

        public const string Message = "Message";
        public const string Timestamp = "Timestamp";
        /// <summary>
        /// The usage metric keys are lowercase and dotted, unlike the other names here.
        /// </summary>
        public const string CpuUsageAverage = "cpu.usage.average";
        public const string MemUsageAverage = "mem.usage.average";
        public const string DiskUsageAverage = "disk.usage.average";
        public const string NetUsageAverage = "net.usage.average";
        public const string MacAddress = "MacAddress";
        /// <summary>
        /// Starts with a lowercase letter, so "PortID" would not match it.
        /// </summary>
        public const string PortID = "portID";
    }
}
