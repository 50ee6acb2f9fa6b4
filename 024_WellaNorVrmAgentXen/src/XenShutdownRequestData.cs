/*
 * Carries the machine and the timeout that XenShutdownRequest waits for the machine to halt.
 */
using System;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenShutdownRequestData : HypervisorShutdownRequestData<XenVirtualMachine>
    {
        public XenShutdownRequestData(XenVirtualMachine machine, TimeSpan shutdownTimeout) : base(machine, shutdownTimeout)
        {
        }
    }
}
