/*
 * Request data naming the virtual machine that HyperVDeleteRequest removes.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVDeleteRequestData : HypervisorDeleteRequestData<HyperVVirtualMachine>
    {
        public HyperVDeleteRequestData(HyperVVirtualMachine machine) : base(machine)
        { }
    }
}
