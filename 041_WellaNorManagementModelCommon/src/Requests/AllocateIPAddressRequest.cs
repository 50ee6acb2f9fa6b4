/*
 * Data for allocating NumberOfAddresses IP addresses to a virtual machine from a network profile,
 * optionally asking for RequestedAddress.
 */
using System;

namespace WellaNor.ManagementModel.Common.Requests
{
    public class AllocateIPAddressRequest
    {
        public Guid VirtualMachineId { get; set; }
        public Guid NetworkProfileId { get; set; }
        public string RequestedAddress { get; set; }

        public int NumberOfAddresses { get; set; }

        public string ExternalReferenceId { get; set; }
        public string ExternalReferenceName { get; set; }
    }
}
