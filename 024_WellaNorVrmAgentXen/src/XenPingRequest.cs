/*
 * Passes a hostname and Xen credentials to the base ping request type.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    /// <summary>
    /// XenPingRequest
    /// </summary>
    public class XenPingRequest : HypervisorPingRequest<XenHypervisorData>
    {
        public XenPingRequest(string hostname, XenHypervisorData hypervisorData)
            : base(hostname, hypervisorData)
        {
        }

        public override void Execute()
        {
            throw new System.NotImplementedException();
        }
    }
}
