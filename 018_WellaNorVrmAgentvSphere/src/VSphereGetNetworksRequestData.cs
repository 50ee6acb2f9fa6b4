/*
 * Request data for network queries that only passes the management endpoint to its base.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetNetworksRequestData : HypervisorGetNetworksRequestData
    {
        public VSphereGetNetworksRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }
}
