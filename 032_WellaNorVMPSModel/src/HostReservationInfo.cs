/*
 * Read model that extends HostReservation with display names and usage totals. Each get recomputes
 * the three ratio properties from serialized values. They are not data members themselves, so a
 * receiver gets them by recomputing from the values it was sent.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class HostReservationInfo: HostReservation
    {
        [DataMember]
        public string HostName { get; set; }
        
        [DataMember]
        public string GroupName { get; set; }
        
        [DataMember]
        public string NetworkName { get; set; }

        [DataMember]
        public string StoragePath { get; set; }

        [DataMember]
        public string ResourcePoolName { get; set; }

        [DataMember]
        public string ReservationPolicyName { get; set; }

        [DataMember]
        public long AllocatedStorageGB { get; set; }

        [DataMember]
        public long UsedMemoryMB { get; set; }

        [DataMember]
        public int UsedPowerOnVMQuota { get; set; }

        [DataMember]
        public int UsedCreateVMQuota { get; set; }

        #region Ratios
        /// <summary>
        /// Returns a fraction, not a percent: 5 powered-on VMs against a quota of 20 gives 0.25.
        /// Because this is float division, a zero quota gives Infinity, or NaN when usage is also
        /// zero, and throws no exception.
        /// </summary>
        public float VirtualMachineQuotaPercentAllocated
        {
            get
            {
                // Both operands are cast first; plain int division would give 5/20 = 0.
                return (float)this.UsedPowerOnVMQuota/(float)this.VirtualMachineQuota;
            }
        }

        public float MemoryPercentReserved
        {
            // Same fraction form: UsedMemoryMB 2048 over MemoryInMB 8192 gives 0.25.
            get { return (float)this.UsedMemoryMB / (float)this.MemoryInMB; }
        }

        public float StoragePercentReserved
        {
            get
            {
                // Derived here, unlike PercentStorageUsed, which is an int that the producer sets.
                return (float)this.AllocatedStorageGB / (float)this.StorageInGB;
            }
        }
        #endregion Ratios

        [DataMember]
        public decimal UsedStorageGB { get; set; }

        [DataMember]
        public int PercentStorageUsed { get; set; }

        [DataMember]
        public decimal StorageSavingsGB { get; set; }

        [DataMember]
        public decimal PercentageSpaceEfficiency { get; set; }


    }
}
