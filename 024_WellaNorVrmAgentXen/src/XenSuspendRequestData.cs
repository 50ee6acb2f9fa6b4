/*
 * Carries the machine that XenSuspendRequest suspends.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenSuspendRequestData : HypervisorSuspendRequestData<XenVirtualMachine>
    {
        public XenSuspendRequestData(XenVirtualMachine machine) : base(machine)
        {
        }
    }
}
