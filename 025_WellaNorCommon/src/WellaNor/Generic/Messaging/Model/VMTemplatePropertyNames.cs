/*
 * Lists the attribute names for blueprint properties as compile-time constants.
 */
using System;

namespace WellaNor.Generic.Messaging.Model
{
    public class VMTemplatePropertyNames
    {
        /// <summary>
        /// "BlueprintName" differs from VMPropertyNames.TemplateName, which holds "Blueprint".
        /// </summary>
        public const string Name = "BlueprintName";
        public const string Description = "Description";
        public const string GlobalProfileName = "GlobalProfileName";
        public const string MachinePrefix = "MachinePrefix";
        public const string ExpireDays = "ExpireDays";
        public const string LeaseDays = "LeaseDays";
        public const string CPUCount = "#CPUs";
        public const string CPUCountMax = "#CPUsMax";
        public const string Memory = "MemoryMBs";
        public const string MemoryMaxMB = "MemoryMaxMBs";
        /// <summary>
        /// Shares "StorageGBs" with ReservationPropertyNames.DiskSize and
        /// VMPropertyNames.TotalDiskUsage.
        /// </summary>
        public const string DiskSize0 = "StorageGBs";
        public const string DiskSizeMaxGB = "StorageMaxGBs";
        public const string Enabled = "Enabled";
        public const string RequiresApproval = "RequiresApproval";
        public const string BlueprintType = "BlueprintType";
        public const string Master = "Master";
        public const string Cost = "Cost";
        public const string GroupName = "ProvisioningGroup";
    }
}
