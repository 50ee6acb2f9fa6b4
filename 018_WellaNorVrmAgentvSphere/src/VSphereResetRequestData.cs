/*
 * Request data for reset, adding nothing to the generic reset data.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereResetRequestData : HypervisorResetRequestData<VSphereVirtualMachine>
    {
        public VSphereResetRequestData(VSphereVirtualMachine machine) : base(machine)
        { }
    }
}
