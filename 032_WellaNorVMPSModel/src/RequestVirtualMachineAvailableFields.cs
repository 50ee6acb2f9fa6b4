/*
 * Lists the field names a virtual machine request can expose, filled once by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class RequestVirtualMachineAvailableFields
    {
        /// <summary>
        /// Fills eight names in a fixed order. Callers can change the list afterwards or replace it
        /// through the setter.
        /// </summary>
        public RequestVirtualMachineAvailableFields()
        {
            AvailableFields = new List<String>();
            AvailableFields.Add("Type");
            AvailableFields.Add("LeaseInDays");
            AvailableFields.Add("ArchiveInDays");
            AvailableFields.Add("MemoryInMB");
            AvailableFields.Add("StorageInGB");
            AvailableFields.Add("NumCpus");
            AvailableFields.Add("CostDaily");
            AvailableFields.Add("Description");
        }
        public List<string> AvailableFields { get; set; }
    }
}
