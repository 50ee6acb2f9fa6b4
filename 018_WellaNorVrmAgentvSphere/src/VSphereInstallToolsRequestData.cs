/*
 * Passes the vSphere machine and an ISO image identity to the generic tools-install request data.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereInstallToolsRequestData : HypervisorInstallToolsRequestData<VSphereVirtualMachine>
    {
        public VSphereInstallToolsRequestData(VSphereVirtualMachine machine, string isoImageIdentity)
            : base(machine, isoImageIdentity) { }
    }
}
