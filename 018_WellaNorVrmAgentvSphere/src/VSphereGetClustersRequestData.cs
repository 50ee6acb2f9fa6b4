/*
 * Request data that only passes the management endpoint to its base type.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetClustersRequestData : HypervisorQueryRequestData
    {
        public VSphereGetClustersRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }
}
