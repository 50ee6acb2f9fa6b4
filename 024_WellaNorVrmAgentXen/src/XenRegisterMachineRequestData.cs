/*
 * Carries the machine passed to XenRegisterMachineRequest through the register-machine base data.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenRegisterMachineRequestData : HypervisorRegisterMachineData<XenVirtualMachine>
    {

        public XenRegisterMachineRequestData(XenVirtualMachine machine) : base(machine)
        {
        }
    }
}
