
/*
 * Pairs the new machine with the template that it is cloned from.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenCloneRequestData : HypervisorCloneRequestData<XenVirtualMachine>
    {
        public XenCloneRequestData(XenVirtualMachine machine, XenVirtualMachine template)
            : base(machine, template)
        {
        }
    }
}
