/*
 * Request data that only passes the management endpoint to its base type.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetHostsRequestData : HypervisorGetHostsRequestData
    {
        public VSphereGetHostsRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }
}
