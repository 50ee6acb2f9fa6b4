/*
 * Power-off request data that only carries the Hyper-V virtual machine to act on.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVPowerOffRequestData : HypervisorPowerOffRequestData<HyperVVirtualMachine>
    {
        public HyperVPowerOffRequestData(HyperVVirtualMachine machine) : base(machine)
        {
        }
    }
}
