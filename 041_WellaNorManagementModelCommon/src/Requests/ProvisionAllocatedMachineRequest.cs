/*
 * Names an already allocated virtual machine to provision, together with a list of name/value
 * properties.
 */
using System;

namespace WellaNor.ManagementModel.Common.Requests
{
    using System.Collections.Generic;
    using WellaNor.ManagementModel.Common.Shim;

    public class ProvisionAllocatedMachineRequest
    {
        public Guid VirtualMachineId { get; set; }

        public List<NameValue> Properties { get; set; }
    }
}
