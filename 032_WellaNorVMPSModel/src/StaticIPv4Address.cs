/*
 * One static IPv4 address assignment, linked by ID to its network profile, its range and a virtual
 * machine, with a state, a NIC offset and timestamps.
 */
using System;
using WellaNor.Common.Enums;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class StaticIPv4Address : VrmEntityBase
    {
        [DataMember]
        public Guid StaticIPv4NetworkProfileID { get; set; }
        [DataMember]
        public Guid StaticIPv4RangeID { get; set; }
        [DataMember]
        public Guid VirtualMachineID { get; set; }
        [DataMember]
        public string Hostname { get; set; }
        /// <summary>
        /// Kept as text; nothing here parses or validates it.
        /// </summary>
        [DataMember]
        public string IPv4Address { get; set; }
        [DataMember]
        public StaticIPv4AddressState State { get; set; }
        /// <summary>
        /// Indicates which network adapter of the virtual machine the address belongs to.
        /// </summary>
        [DataMember]
        public int NetworkInterfaceCardOffset { get; set; }
        [DataMember]
        public DateTime CreatedDate { get; set; }
        [DataMember]
        public DateTime LastModifiedDate { get; set; }
        [DataMember]
        public Int64 SortValue { get; set; }
    }
}
