
/*
 * Wraps the machine that a delete request removes.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenDeleteRequestData : HypervisorDeleteRequestData<XenVirtualMachine>
    {
        public XenDeleteRequestData(XenVirtualMachine machine)
            : base(machine)
        {
        }
    }
}
