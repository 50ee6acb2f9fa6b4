/*
 * Carries the Hyper-V machine and ISO image identity for a tools install, passing both to the
 * base.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVInstallToolsRequestData : HypervisorInstallToolsRequestData<HyperVVirtualMachine>
    {
        public HyperVInstallToolsRequestData(HyperVVirtualMachine machine, string isoImageIdentity) : base(machine, isoImageIdentity)
        {
        }
    }
}
