/*
 * Carries the machine that XenResetRequest hard-reboots.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenResetRequestData : HypervisorResetRequestData<XenVirtualMachine>
    {
        public XenResetRequestData(XenVirtualMachine machine) : base(machine)
        {
        }
    }
}
