/*
 * Carries the machine that XenPowerOffRequest forces off.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenPowerOffRequestData : HypervisorPowerOffRequestData<XenVirtualMachine>
    {
        public XenPowerOffRequestData(XenVirtualMachine machine) : base(machine)
        {
        }
    }
}
