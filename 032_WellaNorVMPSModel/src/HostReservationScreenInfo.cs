using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Screen summary for one host. Only [DataMember] properties cross the DataContract boundary;
    /// quota fields use -1 for unlimited.
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class HostReservationScreenInfo :  HostFull
    {
        #region Reservation Summary

        [DataMember]
        public int NumOfVMsCreated { get; set; }

        [DataMember]
        public int NumOfVMsPoweredOn { get; set; }

        [DataMember]
        public int NumOfReservations { get; set; }

        //quota: power on VM, if value is -1, means unlimit
        [DataMember]
        public int PowerOnVMQuota { get; set; }

        //quota: power on VM, if value is -1, means unlimit
        [DataMember]
        public int FreePowerOnVMQuota { get; set; }

        //quota: power on VM, if value is -1, means unlimit
        [DataMember]
        public int UsedPowerOnVMQuota { get; set; }

        /// <summary>
        /// Percentages are whole ints, so fractions are lost; for example 3 of 8 used gives 37, not
        /// 37.5.
        /// </summary>
        [DataMember]
        public int PercentFreePowerOnVMQuota { get; set; }

        [DataMember]
        public int PercentUsedPowerOnVMQuota { get; set; }


        // VM create quota, if value is -1, means unlimit
        [DataMember]
        public int CreateVMQuota { get; set; }

        //VM create quota, if value is -1, means unlimit
        [DataMember]
        public int FreeCreateVMQuota { get; set; }

        // VM create quota, if value is -1, means unlimit
        [DataMember]
        public int UsedCreateVMQuota { get; set; }

        [DataMember]
        public int PercentFreeCreateVMQuota { get; set; }

        [DataMember]
        public int PercentUsedCreateVMQuota { get; set; }

        #endregion

        [DataMember]
        public long ReservedMemoryMB { get; set; }      //quota

        /// <summary>
        /// For example, a 65536 MB host with 40960 MB held by storage reservations leaves 24576 MB
        /// unreserved.
        /// </summary>
        [DataMember]
        public long UnreservedMemoryMB { get; set; }    //quota Host.MemoryMB - HSR.Sum()

        [DataMember]
        public long FreeMemoryMB { get; set; }  

        [DataMember]
        public long UsedMemoryMB { get; set; }

        [DataMember]
        public int PercentMemoryReserved { get; set; }

        [DataMember]
        public int PercentMemoryAllocated { get; set; }


        [DataMember]
        public int PercentMemoryFree { get; set; }


        [DataMember]
        public long ReservedStorageGB { get; set; }     //quota

        [DataMember]
        public long UnreservedStorageGB { get; set; }

        [DataMember]
        public long FreeStorageGB { get; set; }

        [DataMember]
        public int PercentStorageReserved { get; set; }

        [DataMember]
        public int PercentStorageAllocated { get; set; }

        [DataMember]
        public int PercentStorageFree { get; set; }

        [DataMember]
        public long UsedStorageGB { get; set; }

        [DataMember]
        public int PercentStorageUsed { get; set; }


        /// <summary>
        /// Reported alongside PercentateSpaceEfficiency; keep the two consistent when either is
        /// computed.
        /// </summary>
        [DataMember]
        public long StorageSavingsGB { get; set; }

        [DataMember]
        public int PercentateSpaceEfficiency { get; set; }



    }
}
