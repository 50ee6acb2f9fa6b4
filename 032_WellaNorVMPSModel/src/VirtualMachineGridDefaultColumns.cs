/*
 * Supplies the fixed set of 24 column names a virtual machine grid may show. The constructor and a
 * deserialization hook fill the same list, so a new instance and a deserialized one start with the
 * same names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class VirtualMachineGridDefaultColumns
    {
        /// <summary>
        /// Order matters to any consumer that reads the list positionally: Status comes first and
        /// AvgNetUsageKBPerSec last.
        /// </summary>
        public VirtualMachineGridDefaultColumns()
        {
            AvailableColumns = new List<String>();
            AvailableColumns.Add("Status");
            AvailableColumns.Add("Description");
            AvailableColumns.Add("ExpirationDate");
            AvailableColumns.Add("DestructionDate");
            AvailableColumns.Add("SourceVMTemplate");
            AvailableColumns.Add("Owner");
            AvailableColumns.Add("OwnerExists");
            AvailableColumns.Add("Host");
            AvailableColumns.Add("Group");
            AvailableColumns.Add("Reservation");
            AvailableColumns.Add("LastPowerOffDate");
            AvailableColumns.Add("LastPowerOnDate");
            AvailableColumns.Add("IsMissing");
            AvailableColumns.Add("StoragePath");
            AvailableColumns.Add("GuestOS");
            AvailableColumns.Add("GuestOSFamily");
            AvailableColumns.Add("LastLoggedOnDate");
            AvailableColumns.Add("LastLoggedOnUser");
            AvailableColumns.Add("TotalMemoryInGB");
            AvailableColumns.Add("AllocatedStorageGB");
            AvailableColumns.Add("AvgCpuUsagePct");
            AvailableColumns.Add("AvgMemUsagePct");
            AvailableColumns.Add("AvgDiskUsageKBPerSec");
            AvailableColumns.Add("AvgNetUsageKBPerSec");
        }
        /// <summary>
        /// Data-contract deserialization does not run constructors. This hook builds a throwaway
        /// instance to copy its list. Because AvailableColumns is not a DataMember, the
        /// deserialized object always ends up with the default 24 names.
        /// </summary>
        [OnDeserializing]
        private void SetDefaultColumns(StreamingContext context)
        {
            AvailableColumns = new VirtualMachineGridDefaultColumns().AvailableColumns;
        }
        public List<string> AvailableColumns { get; set; }
    }
}
