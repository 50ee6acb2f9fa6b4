/*
 * Data contract enum serialized by member name, so renaming a member breaks existing clients.
 */
namespace WellaNor.VMPS.Contracts
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum VirtualMachineQueryMode
    {
        [EnumMember]
        UserMachines, 
        [EnumMember]
        GroupMachines, 
        [EnumMember]
        EnterpriseAdminMachines
    }
}
