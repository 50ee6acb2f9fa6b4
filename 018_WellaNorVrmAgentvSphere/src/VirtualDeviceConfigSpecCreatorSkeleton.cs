/*
 * Copies a machine's description, guest OS id, memory, name, CPU count and optional cores per
 * socket onto a config spec.
 */
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VirtualDeviceConfigSpecCreatorSkeleton
    {
        private VSphereVirtualMachine machine;

        public VirtualDeviceConfigSpecCreatorSkeleton(VSphereVirtualMachine machine)
        {
            this.machine = machine;
        }

        public void SetVirtualMachineConfigSpec(VirtualMachineConfigSpec configSpec)
        {
            configSpec.annotation = machine.Description;
            configSpec.guestId = machine.OperatingSystemType.ToString();
            // Integer division truncates. For example, 4294967296 bytes gives 4096 MB, and a
            // partial megabyte is dropped.
            configSpec.memoryMB = (long)machine.MemoryInBytes / 1048576; // Bytes to Megabytes.
            configSpec.memoryMBSpecified = true;
 
            configSpec.name = machine.Name;
            configSpec.numCPUs = (int)machine.NumberOfProcessors;
            configSpec.numCPUsSpecified = true;

            // With zero cores, cores per socket stays unspecified and the CPU count alone is sent.
            if (machine.NumberOfCores > 0)
            {
                configSpec.numCoresPerSocket = (int) machine.NumberOfCores;
                configSpec.numCoresPerSocketSpecified = true;
            }
        }

    }
}
