/*
 * Defines byte-backed request audit codes as a data contract. Past-tense entries record states and
 * present-tense entries record actions, and most actions sit 100 above their state, for example
 * Approved 4 and Approve 104.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.Enums
{
    [Serializable]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public enum RequestAuditType : byte
    {
        /// <summary>
        /// NoAudit (99) and SPECIFIC (200) stand outside both groups, and listing order differs
        /// from numeric order, so sort by value rather than by declaration.
        /// </summary>
        [EnumMember]
        NoAudit = 99,
        [EnumMember]
        SPECIFIC = 200,
        [EnumMember]
        Created = 0,
        [EnumMember]
        Resubmitted = 1,
        [EnumMember]
        Assigned = 2,
        [EnumMember]
        UserNotified = 3,
        [EnumMember]
        Approved = 4,
        [EnumMember]
        Rejected = 5,
        [EnumMember]
        Expired = 6,
        [EnumMember]
        Edited = 7,
        [EnumMember]
        StateChanged = 8,
        [EnumMember]
        Completed = 80,
        [EnumMember]
        Deleted = 90,
        [EnumMember]
        Closed = 91,
        [EnumMember]
        Create = 100,
        [EnumMember]
        Resubmit = 101,
        [EnumMember]
        Assign = 102,
        [EnumMember]
        UserNotify = 103,
        [EnumMember]
        Approve = 104,
        [EnumMember]
        Reject = 105,
        [EnumMember]
        Expire = 106,
        [EnumMember]
        Edit = 108,
        [EnumMember]
        Complete = 180,
        [EnumMember]
        Delete = 190,
        [EnumMember]
        Close = 191
    }
}
