/*
 * Gives names to the fixed strings and numbers that pass between the Hyper-V agent and WMI.
 * WmiClasses holds the class names to ask for. The enums name the integer codes found in resource
 * settings, machine states, job states, method return values, capability roles, IDE chains and
 * disk image types. Each member carries the exact provider value, so a number read from WMI can be
 * cast straight to its enum, and an enum can be cast back to its number for a call.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    /// <summary>
    /// WMI class names of the Hyper-V (root\virtualization) and Windows (root\cimv2) providers.
    /// </summary>
    public static class WmiClasses
    {
        public const string AllocationCapabilities = "Msvm_AllocationCapabilities";
        public const string ComputerSystem = "Msvm_ComputerSystem";
        public const string EmulatedEthernetPortSettingData = "Msvm_EmulatedEthernetPortSettingData";
        public const string ImageManagementService = "Msvm_ImageManagementService";
        public const string MemorySettingData = "Msvm_MemorySettingData";
        /// <summary>
        /// The only constant naming a Win32_ class; all the others name Msvm_ classes.
        /// </summary>
        public const string OperatingSystem = "Win32_OperatingSystem";
        public const string ProcessorSettingData = "Msvm_ProcessorSettingData";
        public const string ResourceAllocationSettingData = "Msvm_ResourceAllocationSettingData";
        public const string ResourcePool = "Msvm_ResourcePool";
        public const string SettingsDefineCapabilities = "Msvm_SettingsDefineCapabilities";
        public const string SettingsDefineState = "Msvm_SettingsDefineState";
        public const string SyntheticEthernetPortSettingData = "Msvm_SyntheticEthernetPortSettingData";
        public const string VirtualSwitch = "Msvm_VirtualSwitch";
        public const string VirtualSwitchManagementService = "Msvm_VirtualSwitchManagementService";
        public const string VirtualSystemManagementService = "Msvm_VirtualSystemManagementService";
        public const string VirtualSystemManagementServiceSettingData = "Msvm_VirtualSystemManagementServiceSettingData";
        public const string VirtualSystemSettingData = "Msvm_VirtualSystemSettingData";
        public const string VirtualSystemSettingDataComponent = "Msvm_VirtualSystemSettingDataComponent";
    }

    /// <summary>
    /// CIM ResourceType of a resource allocation setting.
    /// </summary>
    public enum WmiResourceType
    {
        /// <summary>
        /// The numbers are not consecutive, so a ResourceType read from WMI that is not listed here
        /// casts to an unnamed value rather than failing.
        /// </summary>
        IdeController = 5,
        EthernetAdapter = 10,
        DvdDrive = 16,
        StorageExtent = 21,
        Disk = 22
    }

    /// <summary>
    /// States that Msvm_ComputerSystem.RequestStateChange accepts.
    /// </summary>
    public enum WmiHyperVRequestedState
    {
        /// <summary>
        /// Enabled, Disabled, Paused and Suspended have the same numbers in WmiHyperVEnabledState,
        /// so casting one of these across the two enums keeps its meaning; Reboot and Reset have no
        /// state counterpart.
        /// </summary>
        Enabled = 2,
        Disabled = 3,
        Reboot = 10,
        Reset = 11,
        Paused = 32768,
        Suspended = 32769
    }

    /// <summary>
    /// Msvm_ComputerSystem.EnabledState (and RequestedState) values.
    /// </summary>
    public enum WmiHyperVEnabledState
    {
        Unknown = 0,
        Enabled = 2,
        Disabled = 3,
        Paused = 32768,
        Suspended = 32769,
        /// <summary>
        /// Starting through Resuming have no member in WmiHyperVRequestedState, so casting one of
        /// them into that enum names nothing.
        /// </summary>
        Starting = 32770,
        Snapshotting = 32771,
        Saving = 32773,
        Stopping = 32774,
        Pausing = 32776,
        Resuming = 32777
    }

    /// <summary>
    /// CIM_ConcreteJob.JobState; WMI reports it as uint16.
    /// </summary>
    public enum WmiJobState : ushort
    {
        New = 2,
        Starting = 3,
        Running = 4,
        Suspended = 5,
        ShuttingDown = 6,
        Completed = 7,
        Terminated = 8,
        Killed = 9,
        Exception = 10,
        Service = 11
    }

    /// <summary>
    /// Return value of the Hyper-V WMI methods; WMI reports it as uint32.
    /// </summary>
    public enum WmiReturnValue : uint
    {
        /// <summary>
        /// Completed and Started are the only members below 32768; every other member is at or
        /// above Failed.
        /// </summary>
        Completed = 0,
        Started = 4096,
        Failed = 32768,
        AccessDenied = 32769,
        NotSupported = 32770,
        Unknown = 32771,
        Timeout = 32772,
        InvalidParameter = 32773,
        SystemInUse = 32774,
        InvalidState = 32775,
        IncorrectDataType = 32776,
        SystemNotAvailable = 32777,
        OutOfMemory = 32778
    }

    /// <summary>
    /// CIM_SettingsDefineCapabilities.ValueRole.
    /// </summary>
    public enum WmiValueRole
    {
        Default = 0,
        Optimal = 1,
        Mean = 2,
        Supported = 3
    }

    /// <summary>
    /// There are only two chains, numbered 0 and 1; any other integer cast to this type names no
    /// member.
    /// </summary>
    public enum WmiIdeControllerChain
    {
        Primary = 0,
        Secondary = 1
    }

    /// <summary>
    /// Type in the information GetVirtualHardDiskInfo returns.
    /// </summary>
    public enum WmiVirtualHardDiskImageType
    {
        Fixed = 2,
        Dynamic = 3,
        Differencing = 4
    }
}
