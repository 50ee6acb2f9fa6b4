/*
 * Lists the attribute names for reservation properties as compile-time constants.
 */
namespace WellaNor.Generic.Messaging.Model
{
    public class ReservationPropertyNames
    {
        public const string DiskSize = "StorageGBs";
        public const string Enabled = "Enabled";
        public const string GroupName = "ProvisioningGroup";
        public const string HostName = "Host";
        /// <summary>
        /// The reservation's own name is stored under the generic key "Name", while
        /// VMPropertyNames.HostReservationName uses "Reservation".
        /// </summary>
        public const string HostReservationName = "Name";
        public const string MemorySize = "MemoryMBs";
        public const string Networkname = "NetworkName";
        public const string Path = "StoragePath";
        public const string Priority = "Priority";
        public const string ResourcePool = "ResourcePool";
        public const string VirtualMachineQuota = "VMCount";
        /// <summary>
        /// The question mark is part of the key text.
        /// </summary>
        public const string ExistsInVrm = "ExistsInVRM?";
        public const string IsCluster = "IsCluster";
        public const string ID = "ID";
    }
}
