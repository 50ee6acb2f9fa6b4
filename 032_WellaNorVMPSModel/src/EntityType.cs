/*
 * Kinds of entity as a byte-backed enum, marked with EnumMember so data-contract serialization
 * carries each member.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum EntityType : byte
    {
        [EnumMember] VirtualMachine,
        [EnumMember] Host,
        [EnumMember] Storage,
        [EnumMember] Network
    }
}
