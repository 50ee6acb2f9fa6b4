/*
 * Carries the Xen pool identity alongside the management endpoint, so the hosts query can set it
 * as each host's parent identity.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetHostsRequestData : HypervisorGetHostsRequestData
    {
        #region Accessors

        public string PoolIdentity
        {
            get
            {
                return _poolIdentity;
            }
        }
        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        private readonly string _poolIdentity;

        #endregion

        #region Constructors

        public XenGetHostsRequestData(ManagementEndpoint managementEndpoint, string poolIdentity) : base(managementEndpoint)
        {
            _poolIdentity = poolIdentity;
        }

        #endregion
    }
}
