/*
 * Register-machine data that only wraps the Hyper-V virtual machine.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVRegisterMachineRequestData : HypervisorRegisterMachineData<HyperVVirtualMachine>
    {
        public HyperVRegisterMachineRequestData(HyperVVirtualMachine machine) : base(machine)
        {
        }
    }
}
