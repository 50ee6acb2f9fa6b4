/*
 * Kinds of relation, byte-backed and data-contract serializable, numbered by declaration order
 * from Containment 0 to MappedTo 3.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum RelationType : byte
    {
        [EnumMember]
        Containment,
        [EnumMember]
        Parent,
        [EnumMember]
        AssociatedTo,
        [EnumMember]
        MappedTo,
    }
}
