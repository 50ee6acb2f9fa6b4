/*
 * Repeats the BaseModel UserLogType values under a different namespace and contract namespace, so
 * the two enums are distinct types that need explicit casts between them.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.Enums
{
    [Serializable]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public enum UserLogType : byte
    {
        [EnumMember]
        Info = 0,
        [EnumMember]
        Warning = 1,
        [EnumMember]
        Error = 2,
        [EnumMember]
        All = 3,
        [EnumMember]
        ErrorOrWarning = 4
    }
}
