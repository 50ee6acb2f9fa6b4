/*
 * Lists the attribute names for host properties as compile-time constants. CollectedObject
 * compares names case-sensitively, so callers must use these exact spellings.
 */
using System;

namespace WellaNor.Generic.Messaging.Model
{
    public class HostPropertyNames
    {
        /// <summary>
        /// Same text as PropertyNames.HostName.
        /// </summary>
        public const string Name = "HostName";
        public const string DataCenterName = "Datacenter";
        public const string UUID = "UUID";
        public const string Vendor = "Vendor";
        public const string Model = "Model";
        /// <summary>
        /// The question mark is part of the key text.
        /// </summary>
        public const string VMotionEnabled = "VMotion?";

        public const string MemorySize = "MemoryMBs";

        public const string OsName = "OS.Name";
        public const string OsVendor = "OS.Vendor";
        public const string OsVersion = "OS.Version";

        public const string CpuModel = "Cpu.Model";
        public const string CpuClock = "Cpu.Clock";
        public const string CpuCount = "Cpu.Count";
        public const string CpuCores = "Cpu.Cores";

        public const string GroupName = "ProvisioningGroup";
        public const string EnterpriseAdminGroup = "EnterpriseGroup";
        public const string CostProfile = "CostProfile";
        public const string Description = "HostDescription";
        public const string ProxyAgent = "ProxyAgentName";

        /// <summary>
        /// A dotted path used as one flat key; attribute names in CollectedObject are plain
        /// strings, so the dots imply no nesting.
        /// </summary>
        public const string HostUuid = "HostSystem.hardware.systemInfo.uuid";
        public const string ParentIdentity = "ParentIdentity";
    }
}
