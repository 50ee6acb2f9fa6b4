/*
 * Defines an int-backed data-contract enum of static IPv4 address states, from Allocated (0)
 * through Expired (3).
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.Enums
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public enum StaticIPv4AddressState
    {
        [EnumMember]
        Allocated = 0,
        [EnumMember]
        Unallocated = 1,
        [EnumMember]
        Destroyed = 2,
        [EnumMember]
        Expired = 3
    }
}
