/*
 * Data for allocating disk, memory, CPU, storage and network resources to a virtual machine, with
 * allocation constraints held as key/value items. GetAllocationConstraintsAsDictionary turns those
 * items back into the dictionary form that MachineRequest.GetAllocationConstraintsAsList starts
 * from.
 */
using System;

namespace WellaNor.ManagementModel.Common.Requests
{
    using System.Collections.Generic;

    public class AllocateRequest
    {
        public AllocateRequest()
        {
            // Every new instance starts with RequestedAllocationType 3, and callers assign another
            // value to override it.
            RequestedAllocationType = 3;
        }

        public Guid VirtualMachineID { get; set; }
        public Guid HostReservationID { get; set; }
        public Guid GroupID { get; set; }
        public long DiskSize { get; set; }
        public long MemorySize { get; set; }
        public int CpuCount { get; set; }
        public string ReservationPolicyID { get; set; }       
        public String UserLocation { get; set; }

        /// <summary>
        /// For resource pool / host vm placement
        /// </summary>
        public List<StorageRequest> StorageRequests { get; set; }

        public int? NetworkScopeId { get; set; }

        public List<NetworkRequest> NetworkRequests { get; set; }

        public bool IsCommit { get; set; }

        public String InterfaceTypeID { get; set; }

        public byte RequestedAllocationType { get; set; }

        public List<MachineRequest.AllocationConstraintItem> AllocationConstraints { get; set; }

        public Dictionary<string, string> GetAllocationConstraintsAsDictionary()
        {
            // Stays null, not empty, when AllocationConstraints is null or has no items, so
            // callers must check the result for null.
            Dictionary<string, string> dictionary = null;

            if (AllocationConstraints != null && AllocationConstraints.Count > 0)
            {
                dictionary = new Dictionary<string, string>(AllocationConstraints.Count);
                
                foreach (MachineRequest.AllocationConstraintItem item in AllocationConstraints)
                {
                    // Add throws on a repeated or null key, so keys must be distinct and non-null;
                    // two items both keyed "x" make the call fail.
                    dictionary.Add(item.Key, item.Value);
                }
            }

            return dictionary;
        }
    }
}
