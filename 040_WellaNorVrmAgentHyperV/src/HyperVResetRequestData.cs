/*
 * Reset request data carrying only the Hyper-V virtual machine.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVResetRequestData : HypervisorResetRequestData<HyperVVirtualMachine>
    {
        public HyperVResetRequestData(HyperVVirtualMachine machine) : base(machine)
        {
        }
    }
}
