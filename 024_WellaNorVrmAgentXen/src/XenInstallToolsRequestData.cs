/*
 * Carries the target machine and the identity of the ISO image that XenInstallToolsRequest
 * inserts.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenInstallToolsRequestData : HypervisorInstallToolsRequestData<XenVirtualMachine>
    {
        public XenInstallToolsRequestData(XenVirtualMachine machine, string isoImageIdentity)
            : base(machine, isoImageIdentity)
        {
        }
    }
}
