/*
 * Reservation entity that describes a share of a host: its memory, storage and VM quota, plus the
 * IDs of the group, host, resource pool and reservation policy it belongs to. HostReservationID
 * and HostReservationName are unserialized aliases over the inherited ID and Name, and every other
 * property is a [DataMember]. HostReservationInfo and HostReservationInfoEx derive from it to add
 * names and usage figures.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class HostReservation: VrmEntity
    {
        public Guid HostReservationID
        {
            get { return this.ID; }
            set { this.ID = value; }
        }

        public string HostReservationName
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public long MemoryInMB { get; set; }

        [DataMember]
        public long StorageInGB { get; set; }

        /// <summary>
        /// Acts as the denominator of HostReservationInfo.VirtualMachineQuotaPercentAllocated.
        /// </summary>
        [DataMember]
        public int VirtualMachineQuota { get; set; }

        [DataMember]
        public int Priority { get; set; }


        [DataMember]
        public Guid GroupID { get; set; }

        [DataMember]
        public Guid HostID { get; set; }

        [DataMember]
        public Guid ResourcePoolID { get; set; }

        [DataMember]
        public StorageAllocationPolicy StorageAllocationPolicy { get; set; }

        [DataMember]
        public int CurrentStorageAllocationIndex { get; set; }

        [DataMember]
        public int CurrentNetworkAllocationIndex { get; set; }

        #region Constructors
        public HostReservation()
            : base()
        {
        }

        /// <summary>
        /// Copy constructor: the implicit parameterless base constructor runs first, then
        /// Copy&lt;HostReservation&gt; fills this instance from reservation.
        /// </summary>
        public HostReservation(HostReservation reservation)
        {
            this.Copy<HostReservation>(reservation);
        }
        #endregion

        [DataMember]
        public Guid ReservationPolicyID { get; set; }

        [DataMember]
        public bool IsFileLevelCloningEnabled { get; set; }

        [DataMember]
        public byte MachineType { get; set; }
    }
}
