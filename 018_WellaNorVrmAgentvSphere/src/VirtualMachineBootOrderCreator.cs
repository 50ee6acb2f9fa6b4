/*
 * Produces an extra-config option that limits the BIOS boot device classes to CD-ROM.
 */
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VirtualMachineBootOrderCreator
    {
        public VirtualMachineBootOrderCreator()
        {
        }

        public OptionValue BootFromCdromOnly()
        {
            return new OptionValue
                       {
                           key = "bios.bootDeviceClasses",
                           value = "allow:cd",
                       };
        }
    }
}
