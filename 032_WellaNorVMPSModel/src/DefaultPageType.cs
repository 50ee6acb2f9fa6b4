/*
 * Choices for a default page, exposed to data-contract serialization; explicit int values keep
 * each number fixed if members are reordered.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum DefaultPageType : int
    {
        [EnumMember]MyVirtualMachine = 0,
        [EnumMember]Dashboard = 1,
        [EnumMember]RequestNewVM = 2,
        [EnumMember]Announcement = 3
    }
}
