
/*
 * Wraps the machine description for a create request.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenCreateRequestData : HypervisorCreateRequestData<XenVirtualMachine>
    {
        public XenCreateRequestData(XenVirtualMachine machine)
            : base(machine)
        {
        }
    }
}
