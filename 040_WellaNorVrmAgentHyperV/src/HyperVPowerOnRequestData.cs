/*
 * Power-on request data holding only the Hyper-V virtual machine.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVPowerOnRequestData : HypervisorPowerOnRequestData<HyperVVirtualMachine>
    {
        public HyperVPowerOnRequestData(HyperVVirtualMachine machine) : base(machine)
        {
        }
    }
}
