/*
 * Request data for power-off, adding nothing to the generic hypervisor power-off data.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSpherePowerOffRequestData : HypervisorPowerOffRequestData<VSphereVirtualMachine>
    {
        public VSpherePowerOffRequestData(VSphereVirtualMachine machine) : base(machine)
        { }
    }
}
