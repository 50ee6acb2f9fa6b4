/*
 * Carries only the management endpoint for the physical block device query.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    internal class XenGetPhysicalBlockDeviceRequestData : HypervisorQueryRequestData
    {
        public XenGetPhysicalBlockDeviceRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }
}
