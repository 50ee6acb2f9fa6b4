/*
 * Carries the machine whose Description XenUpdateDescriptionRequest writes to Xen.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenUpdateDescriptionRequestData : HypervisorUpdateDescriptionRequestData<XenVirtualMachine>
    {
        public XenUpdateDescriptionRequestData(XenVirtualMachine machine) : base(machine)
        {
        }
    }
}
