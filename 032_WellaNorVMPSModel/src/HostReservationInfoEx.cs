/*
 * Adds free amounts and the host's physical memory and storage to HostReservationInfo. The Free
 * values are plain serialized properties that the producer sets; nothing here derives them from
 * the inherited reservation sizes or the Used totals.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class HostReservationInfoEx : HostReservationInfo
    {
        #region Available Amounts
        [DataMember]
        public Int64 FreeMemoryMB { get; set; }

        [DataMember]
        public Int64 FreeStorageGB { get; set; }

        [DataMember]
        public int FreeCreateVMQuota { get; set; }

        [DataMember]
        public int FreePowerOnVMQuota { get; set; }

        #endregion Available Amounts

        [DataMember]
        public Int64 HostPhysicalMemoryMB { get; set; }

        [DataMember]
        public Int64 HostPhysicalStorageGB { get; set; }

     
    }
}
