using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Defines a Value Object that encapsulates an observation of a measurement
    /// defined within the physical infrastucture.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class Performance : VrmEntity
    {

        /// <summary>
        /// The entity within the physical infrastucture to which this measurement applies.
        /// </summary>
        [DataMember]
        public Entity Entity { get; set; }

        /// <summary>
        /// The measured value.
        /// </summary>
        [DataMember]
        public decimal Value { get; set; }

        /// <summary>
        /// The name of a metric or measurement used for this data collection.
        /// </summary>
        [DataMember]
        public string MetricName { get; set; }

        /// <summary>
        /// Timestamp of this data collection.
        /// </summary>
        [DataMember]
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        /// Kept separately from TimeStamp; both may be null.
        /// </summary>
        [DataMember]
        public DateTime? LastCollectedTime { get; set; }
    }

}
