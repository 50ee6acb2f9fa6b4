/*
 * Request data for power-on, adding nothing to the generic power-on data.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSpherePowerOnRequestData : HypervisorPowerOnRequestData<VSphereVirtualMachine>
    {
        public VSpherePowerOnRequestData(VSphereVirtualMachine machine) : base(machine)
        { }
    }
}
