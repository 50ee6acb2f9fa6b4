/*
 * Passes the endpoint, ISO storage pool name and ISO image name unchanged to the hypervisor-level
 * base request data.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetIsoIdentityRequestData : HypervisorGetIsoIdentityRequestData
    {
        #region Constructors

        public XenGetIsoIdentityRequestData(ManagementEndpoint managementEndpoint, string isoStoragePoolName, string isoImageName) : base(managementEndpoint, isoStoragePoolName, isoImageName) { }

        #endregion
    }
}
