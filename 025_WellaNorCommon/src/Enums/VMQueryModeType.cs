/*
 * Defines an int-backed enum of query modes, numbered 0 to 4 in declaration order.
 */
namespace WellaNor.Common.Enums
{
    public enum VMQueryModeType
    {
        UserMachines,
        GroupMachines,
        EnterpriseAdminMachines,
        SupportMachines,
        SupportGroupMachines
    }
}
