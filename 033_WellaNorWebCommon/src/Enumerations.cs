namespace WellaNor.Web.Common
{
    /// <summary>
    /// Security task names the services ask the repository for.
    /// </summary>
    public static class PermissionUtility
    {
        public const string EnumerateRequests = "Enumerate Requests";
        public const string RequestNewSecuredVirtualMachine = "Request New Secured Virtual Machine";
    }

    /// <summary>
    /// Values of ProvisioningGroup.GroupType.
    /// </summary>
    public enum ProvisioningGroupType : byte
    {
        Group = 0,
        Approval = 1,
        Enterprise = 2,
    }

    /// <summary>
    /// Values of Host.MachineType. The first three match the machine types of reservations; the
    /// values of the hosts that are no hosts of machines (management, vCenter, cluster) are this
    /// part's own choice, as no other part names them.
    /// </summary>
    public enum VrmMachineType : byte
    {
        Virtual = 0,
        Physical = 1,
        Cloud = 2,
        Management = 100,
        Vcenter = 101,
        Cluster = 102,
    }
}
