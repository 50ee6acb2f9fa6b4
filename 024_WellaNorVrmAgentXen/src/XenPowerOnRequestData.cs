/*
 * Carries the machine that XenPowerOnRequest brings to the running state.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenPowerOnRequestData : HypervisorPowerOnRequestData<XenVirtualMachine>
    {
        public XenPowerOnRequestData(XenVirtualMachine machine) : base(machine)
        {
        }
    }
}
