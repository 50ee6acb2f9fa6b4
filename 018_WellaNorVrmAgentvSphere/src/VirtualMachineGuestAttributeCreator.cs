using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Turns the machine's custom properties named "guestinfo.*" into configuration entries that
    /// the guest can read through its tools.
    /// </summary>
    internal class VirtualMachineGuestAttributeCreator
    {
        private const string GuestInfoPrefix = "guestinfo.";
        private readonly VSphereVirtualMachine machine;

        public VirtualMachineGuestAttributeCreator(VSphereVirtualMachine machine)
        {
            this.machine = machine;
        }

        public List<OptionValue> CreateVirtualMachineGuestAttributes()
        {
            return machine.CustomProperties
                .Where(p => p.Key.StartsWith(GuestInfoPrefix, StringComparison.OrdinalIgnoreCase))
                .Select(p => new OptionValue { key = p.Key, value = p.Value })
                .ToList();
        }
    }
}
