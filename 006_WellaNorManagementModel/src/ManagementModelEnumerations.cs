namespace WellaNor.ManagementModel
{
    /// <summary>
    /// Values of Host.HostStateID.
    /// </summary>
    public enum HostState : byte
    {
        Offline = 0,
        SetupComplete = 1,
        Unavailable = 2,
    }

    /// <summary>
    /// Values of the MachineType of machines and templates; the first three match MachineTypeT.
    /// </summary>
    public enum VirtualMachineType : byte
    {
        Virtual = 0,
        Physical = 1,
        Cloud = 2,
        DesktopVirtual = 5,
        ScvmmTemplate = 6,
    }

    /// <summary>
    /// Values of ApprovalInstanceItem.ApprovalState: an item waits Undetermined until its approvers
    /// are asked, then Pending until they answer.
    /// </summary>
    public static class ApprovalState
    {
        public const byte Undetermined = 0;
        public const byte Pending = 1;
        public const byte Approved = 2;
        public const byte Rejected = 3;
    }

    /// <summary>
    /// Values of ApprovalInstance.ApprovalResult.
    /// </summary>
    public static class ApprovalResult
    {
        public const byte Pending = 0;
        public const byte Approved = 1;
        public const byte Rejected = 2;
    }

    /// <summary>
    /// The names of the numbered disk and network custom properties of a machine, as in
    /// "VirtualMachine.Disk0.ExternalID" and "VirtualMachine.Network1.MacAddress".
    /// </summary>
    public static class VirtualMachineBase
    {
        public const string DiskPropertyBaseName = "VirtualMachine.Disk";
        public const string ExternalIdPropertyName = "ExternalID";
        public const string NetworkPropertyBaseName = "VirtualMachine.Network";
        public const string MacAddressPropertyName = "MacAddress";
    }
}

namespace WellaNor.Core.Common
{
    using WellaNor.ManagementModel;

    /// <summary>
    /// The approval values under the names the approval workflows use.
    /// </summary>
    public static class Constants
    {
        public static class BpmApprovalItemState
        {
            public const byte Undetermined = ApprovalState.Undetermined;
            public const byte Pending = ApprovalState.Pending;
            public const byte Approved = ApprovalState.Approved;
            public const byte Rejected = ApprovalState.Rejected;
        }

        public static class BpmApprovalResults
        {
            public const byte Pending = ApprovalResult.Pending;
            public const byte Approved = ApprovalResult.Approved;
            public const byte Rejected = ApprovalResult.Rejected;
        }
    }
}
