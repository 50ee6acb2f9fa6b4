/*
 * Carries the machine and the shutdown timeout, which the shutdown request uses as its polling
 * deadline.
 */
using System;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereShutdownRequestData : HypervisorShutdownRequestData<VSphereVirtualMachine>
    {
        public VSphereShutdownRequestData(VSphereVirtualMachine machine, TimeSpan shutdownTimeout) : base(machine,
            shutdownTimeout) { }
    }
}
