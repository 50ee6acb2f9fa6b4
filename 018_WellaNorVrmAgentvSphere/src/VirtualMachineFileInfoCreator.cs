/*
 * Sets a new machine's vmPathName to just its bracketed default datastore name, such as "[ds1]",
 * with no folder or file part.
 */
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VirtualMachineFileInfoCreator
    {
        private VSphereVirtualMachine machine;

        public VirtualMachineFileInfoCreator(VSphereVirtualMachine machine)
        {
            this.machine = machine;
        }

        public VirtualMachineFileInfo CreateVirtualMachineFileInfo()
        {
            return new VirtualMachineFileInfo
                                             {
                                                 vmPathName = VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(machine.DefaultDataStoreName),
                                             };
        }
    }
}
