using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Intended to be used by java UI for the user to select which columns from physical machine grid are shown.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PhysicalMachineGridDefaultColumns
    {
        /// <summary>
        /// Constructs the list of available columns for the grid.
        /// </summary>
        public PhysicalMachineGridDefaultColumns()
        {
            // The list is rebuilt on every construction, so the order of these adds is the order
            // the columns are offered in.
            AvailableColumns = new List<string>();
            // Each entry is a property name, so renaming a property without renaming its entry
            // here leaves a column name that matches nothing.
            AvailableColumns.Add("HardwareName");
            AvailableColumns.Add("ManagementEndpoint");                        
            AvailableColumns.Add("Status");        
            AvailableColumns.Add("Description");
            AvailableColumns.Add("ExpirationDate");
            AvailableColumns.Add("SourceVMTemplate");
            AvailableColumns.Add("Owner");
            AvailableColumns.Add("Group");
            AvailableColumns.Add("Reservation");            
            AvailableColumns.Add("IsMissing");
            AvailableColumns.Add("Vendor");
            AvailableColumns.Add("NumCpus");
            AvailableColumns.Add("MemoryInGBShort");
            AvailableColumns.Add("AssetTag");
            AvailableColumns.Add("DataCenter");
            AvailableColumns.Add("Row");
            AvailableColumns.Add("Rack");
            AvailableColumns.Add("CostProfile");            
        }


        /// <summary>
        /// List of columns available for user to show in grid.
        /// </summary>
        [DataMember]
        public List<string> AvailableColumns { get; set; }
        
    }
}
