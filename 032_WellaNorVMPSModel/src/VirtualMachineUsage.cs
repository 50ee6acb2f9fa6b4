using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineUsage : VirtualMachineTable {
        [DataMember()]
        public int CPUs { get; set; }

        /// <summary>
        /// Total memory (e.g. configured virtual memory) 
        /// </summary>
        [DataMember()]
        public long TotalMemoryInMB { get; set; }

        /// <summary>
        /// Used memory (e.g. configured virtual memory) 
        /// </summary>
        [DataMember()]
        public long UsedMemoryInMB { get; set; }

        /// <summary>
        /// Total storage in GB (e.g. configured provisioned storage size) 
        /// </summary>
        [DataMember()]
        public long TotalStorageInGB { get; set; }

        /// <summary>
        /// Calculated Storage Used in GB as chargeback mode (e.g. provisioned storage size)
        /// </summary>
        [DataMember()]
        public decimal UsedStorageInGB { get; set; }

        /// <summary>
        /// Initial storage used size prior to cloning and deduplication
        /// </summary>
        [DataMember()]
        public decimal InitialUsedSpace { get; set; }

        /// <summary>
        /// Estimated Space Used after cloning and deduplication
        /// </summary>
        [DataMember()]
        public decimal EstimatedUsedSize { get; set; }

        [DataMember()]
        public int NumOfDisks { get; set; }

        [DataMember()]
        public DateTime? LastUpdated { get; set; }

        public decimal StorageSavingsGB {
            // Provisioned size minus estimated used size; for example 100 − 40 = 60 GB.
            get { return TotalStorageInGB - EstimatedUsedSize; }
        }

        public decimal PercentageSpaceEfficiency {
            get {
                // With no provisioned storage this returns 100 to avoid dividing by zero.
                if (TotalStorageInGB == 0)
                    return 100M;

                // For example 40 used of 100 gives 100 × (1 − 0.4) = 60 percent.
                return 100M * (1M - (EstimatedUsedSize / TotalStorageInGB));
            }
        }
    }

}
