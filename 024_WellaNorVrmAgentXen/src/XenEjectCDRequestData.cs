
/*
 * Wraps the machine whose CD drives are to be emptied.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenEjectCDRequestData : HypervisorEjectCDRequestData<XenVirtualMachine>
    {
        public XenEjectCDRequestData(XenVirtualMachine machine)
            : base(machine)
        {
        }
    }
}
