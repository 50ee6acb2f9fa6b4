/*
 * Suspend request data holding only the Hyper-V virtual machine.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVSuspendRequestData : HypervisorSuspendRequestData<HyperVVirtualMachine>
    {
        public HyperVSuspendRequestData(HyperVVirtualMachine machine) : base(machine)
        {
        }
    }
}
