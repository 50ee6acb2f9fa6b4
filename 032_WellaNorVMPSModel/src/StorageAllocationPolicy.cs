/*
 * Allocation strategies, byte-backed and data-contract serializable. Numbers are implicit, so
 * declaration order fixes them, from RoundRobin 0 through PrioritizedRoundRobin 4.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum StorageAllocationPolicy : byte
    {
        [EnumMember]
        RoundRobin,
        [EnumMember]
        Sequential,
        [EnumMember]
        WeightedRoundRobin,
        [EnumMember]
        SortedRoundRobin,
        [EnumMember]
        PrioritizedRoundRobin

    }
}
