/*
 * Request data for setting custom properties; it holds only the machine.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereSetCustomPropertiesRequestData : ActionRequestData<VSphereVirtualMachine>
    {
        public VSphereSetCustomPropertiesRequestData(VSphereVirtualMachine machine) : base(machine)
        { }
    }
}
