/*
 * Request data for a Xen pool query, carrying only the management endpoint.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetPoolRequestData : HypervisorQueryRequestData
    {
        #region Constructors

        public XenGetPoolRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint) { }

        #endregion
    }
}
