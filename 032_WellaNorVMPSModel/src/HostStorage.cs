/*
 * Storage capacity records. Storage describes a device. HostStorage adds one host's path and its
 * reservation figures, plus two derived free-space values. HostStorage also keeps an optional
 * StorageArray object in step with StorageArrayID.
 */
using System;
using System.Runtime.Serialization;
using WellaNor.Common;
using System.Collections.Generic;

namespace WellaNor.VMPS.Model {

    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class Storage : VrmEntity
    {
        /// <summary>
        /// Hides the inherited Name but reads and writes base.Name, so both names always hold one
        /// value. It is declared again here so that it is a data member of this contract.
        /// </summary>
        [DataMember]
        public new string Name { get { return base.Name; } set { base.Name = value; } }
        [DataMember]
        public StorageType Type { get; set; }
        [DataMember]
        public string DeviceName { get; set; }
        [DataMember]
        public Int64 TotalCapacityInGB { get; set; }
        [DataMember]
        public Int64 FreeCapacityInGB { get; set; }
        [DataMember]
        public Guid StorageArrayID { get; set; }
        [DataMember]
        public bool IsFileLevelCloneInstalled { get; set; }
        [DataMember]
        public decimal VolumeSaving { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class HostStorage : Storage
    {
        [DataMember]
        public Guid HostID { get; set; }
        [DataMember]
        public Guid StorageID { get; set; }
        [DataMember]
        public string StoragePath { get; set; }
        
        [DataMember]
        public Int64 ReservedCapacityInGB { get; set; }
        
        /// <summary>
        /// Computed, and not a data member. Example: Total 500, Reserved 120 gives 380. There is no
        /// clamping, so it goes negative when the reservation is larger than the total.
        /// </summary>
        public Int64 UnreservedCapacityInGB
        {
            get {
                return TotalCapacityInGB - ReservedCapacityInGB;
            }
        }
        
        [DataMember]
        public Int64 ReservedUsedCapacityInGB { get; set; }

        /// <summary>
        /// Example: Reserved 120, ReservedUsed 90 gives 30. This is also not serialized and can go
        /// negative.
        /// </summary>
        public Int64 ReservedUnusedCapacityInGB
        {
            get
            {
                return ReservedCapacityInGB - ReservedUsedCapacityInGB;
            }
        }

        private StorageArray storageArray = null;
        
        /// <summary>
        /// Not a data member, so only StorageArrayID crosses the wire. A non-null value copies its
        /// ID. Null clears the object but keeps the old ID.
        /// </summary>
        public StorageArray StorageArray
        {
            set 
            {
                if (value != null)
                    this.StorageArrayID = value.ID;
                this.storageArray = value;
            }
            get
            {
                return this.storageArray;
            }
        }
        
        [DataMember] 
        public bool IsDeleted { get; set; }

        [DataMember]
        public Guid HostStorageReservationPolicyID { get; set; }
        
    }

    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class StorageEx : VrmEntity
    {
        /// <summary>
        /// This list has no DataMember, so a data contract serializer leaves it out.
        /// </summary>
        public List<Host> Host
        {
            get;
            set;
        }
    }
}
