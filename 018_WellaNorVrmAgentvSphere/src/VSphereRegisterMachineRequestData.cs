/*
 * Request data holding just the machine whose properties are registered.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRegisterMachineRequestData : HypervisorRegisterMachineData<VSphereVirtualMachine>
    {
        public VSphereRegisterMachineRequestData(VSphereVirtualMachine machine)
            : base(machine)
        { }
    }
}
