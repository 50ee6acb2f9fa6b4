/*
 * Binds the Xen ISO identity query to its request data type and hypervisor connection data by
 * passing both to the generic query base.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetIsoIdentityRequest : XenQueryRequest<XenGetIsoIdentityRequestData>
    {
        #region Constructors

        public XenGetIsoIdentityRequest(XenGetIsoIdentityRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData) { }

        #endregion

        #region Public Methods

        protected override void ExecuteImpl() { }

        #endregion
    }
}
