using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    /// <summary>
    /// VirtualMachinePerformance encapsulates the performance 
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachinePerformance : VrmEntityBase {

        /// <summary>
        /// CpuUsageAverage
        /// </summary>
        [DataMember()]
        public Nullable<decimal> CpuUsageAverage { get; set; }

        /// <summary>
        /// MemUsageAverage
        /// </summary>
        [DataMember()]
        public Nullable<decimal> MemUsageAverage { get; set; }

        /// <summary>
        /// DiskUsageAverage
        /// </summary>
        [DataMember()]
        public Nullable<decimal> DiskUsageAverage { get; set; }

        /// <summary>
        /// NetUsageAverage
        /// </summary>
        [DataMember()]
        public Nullable<decimal> NetUsageAverage { get; set; }

        /// <summary>
        /// LastCollectedTime
        /// </summary>
        [DataMember()]
        public Nullable<DateTime> LastCollectedTime { get; set; }

        /// <summary>
        /// TimeStamp
        /// </summary>
        [DataMember()]
        public Nullable<DateTime> TimeStamp { get; set; }
    }
}
