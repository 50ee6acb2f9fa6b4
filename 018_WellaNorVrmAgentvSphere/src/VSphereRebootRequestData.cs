/*
 * Request data for reboot, adding nothing to the generic reboot data.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRebootRequestData : HypervisorRebootRequestData<VSphereVirtualMachine>
    {
        public VSphereRebootRequestData(VSphereVirtualMachine machine) : base(machine)
        { }
    }
}
