/*
 * Carries the machine that XenRebootRequest cleanly reboots.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenRebootRequestData : HypervisorRebootRequestData<XenVirtualMachine>
    {
        public XenRebootRequestData(XenVirtualMachine machine)
            : base(machine)
        {
        }
    }
}
