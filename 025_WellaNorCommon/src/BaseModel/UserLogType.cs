/*
 * Defines a byte-backed enum of user log levels that can be serialized both by the runtime
 * formatter and as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.BaseModel
{
    [Serializable]
    [DataContract(Namespace="http://WellaNor.Common.BaseModel")]
    public enum UserLogType : byte
    {
        [EnumMember]
        Info = 0,
        [EnumMember]
        Warning = 1,
        [EnumMember]
        Error = 2,
        /// <summary>
        /// All (3) and ErrorOrWarning (4) are ordinary values, not combinations of other members.
        /// </summary>
        [EnumMember]
        All = 3,
        [EnumMember]
        ErrorOrWarning = 4
    }
}
