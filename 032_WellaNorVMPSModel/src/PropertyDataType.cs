/*
 * Data types a property value can have, byte-backed and data-contract serializable, numbered
 * String 0 through Binary 4.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum PropertyDataType : byte
    {
        [EnumMember] String,
        [EnumMember] Integer,
        [EnumMember] Number,
        [EnumMember] Date,
        [EnumMember] Binary
    }
}
