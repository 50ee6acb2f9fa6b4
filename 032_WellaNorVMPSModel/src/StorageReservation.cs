/*
 * Holds storage reservation data for a host reservation: quota, priority, path, capacity and link
 * IDs. It also defines a variant that adds used capacity, and a host reservation subclass that
 * holds a list of those variants. Setting Storage copies the storage's ID into HostToStorageID.
 * The subclass writes its own ID into each StorageReservationEx it takes on, as HostReservationEx
 * does for plain reservations.
 */
using System;
using WellaNor.Common;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    #pragma warning disable 1591
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class StorageReservation : VrmEntity
    {
        private HostStorage _hostStorage ;

        

        [DataMember]
        public Guid HostStorageReservationPolicyID { get; set; }

        [DataMember]
        public bool IsFileLevelCloneEnabled { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public int MaxVMsQuota { get; set; }

        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public string StoragePath { get; set; }

        [DataMember]
        public long MaxCapacityInGB { get; set; }

        [DataMember]
        public Guid HostToStorageID { get; set; }

        [DataMember]
        public Guid HostReservationID { get; set; }

        [DataMember]
        public HostStorage Storage
        {
            get { return _hostStorage; }
            set
            {
                _hostStorage = value;
                // A null assignment keeps the previous HostToStorageID.
                if (_hostStorage != null) HostToStorageID = _hostStorage.ID;
            }
        }
       

        public StorageReservation()
        {

        }

        public StorageReservation(StorageReservation sr)
        {
            this.Copy<StorageReservation>(sr);
        }
    }

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class StorageReservationEx : StorageReservation
    {
        [DataMember]
        public long UsedCapacityInGB { get; set; }


    }


    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class HostReservationExWsrUsage : HostReservationEx
    {
        /// <summary>
        /// A separate list from the inherited StoragePaths, so entries here do not show up through
        /// StoragePaths.
        /// </summary>
        private System.Collections.Generic.List<StorageReservationEx> paths = new System.Collections.Generic.List<StorageReservationEx>();
        [DataMember]
        public System.Collections.Generic.List<StorageReservationEx> StoragePathExs
        {
            get { return paths; }
            set
            {
                paths = value;
                if (paths != null)
                {
                    foreach (StorageReservationEx currPath in paths)
                    {
                        currPath.HostReservationID = this.ID;
                    }
                }

            }
        }

        /// <summary>
        /// This overloads the base AddStorageReservation rather than overriding it. Called through
        /// a HostReservationExWsrUsage reference with a StorageReservationEx, the entry goes into
        /// StoragePathExs. Called with a plain StorageReservation, or through a HostReservationEx
        /// reference, the entry goes into the inherited list instead.
        /// </summary>
        public void AddStorageReservation(StorageReservationEx sr)
        {
            sr.HostReservationID = this.ID;
            paths.Add(sr);
        }
    }
    #pragma warning restore 1591
}
