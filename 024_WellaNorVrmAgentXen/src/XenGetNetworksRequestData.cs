/*
 * Holds the endpoint and the pool identity that the networks query assigns as each network's
 * parent identity.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetNetworksRequestData : HypervisorGetNetworksRequestData
    {
        #region Accessors

        public string ParentIdentity
        {
            get
            {
                return _parentIdentity;
            }
        }
        private readonly string _parentIdentity;

        #endregion

        #region Constructors

        public XenGetNetworksRequestData(ManagementEndpoint managementEndpoint, string poolIdentity) : base(managementEndpoint)
        {
            // The poolIdentity argument is exposed under the name ParentIdentity.
            _parentIdentity = poolIdentity;
        }

        #endregion
    }
}
