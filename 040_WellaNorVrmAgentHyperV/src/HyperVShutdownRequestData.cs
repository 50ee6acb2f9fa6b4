/*
 * Shutdown data pairing the Hyper-V machine with the time allowed for shutdown.
 */
using System;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVShutdownRequestData : HypervisorShutdownRequestData<HyperVVirtualMachine>
    {
        public HyperVShutdownRequestData(HyperVVirtualMachine machine, TimeSpan timeout) : base(machine, timeout)
        {
        }
    }
}
