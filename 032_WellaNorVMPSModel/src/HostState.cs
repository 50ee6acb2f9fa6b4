/*
 * Host states as a byte-backed, data-contract-serializable enum, numbered Active 0, Maintenance 1,
 * DrainStop 2.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum HostState : byte
    {
        [EnumMember]
        Active,
        [EnumMember]
        Maintenance,
        [EnumMember]
        DrainStop
    }
}
