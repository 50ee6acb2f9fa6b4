/*
 * Request data for getting vSphere compute resources; it only passes the management endpoint on to
 * its base class.
 */
using WellaNor.Vrm.Agent.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetComputeResourcesRequestData : HypervisorGetHostsRequestData
    {
        public VSphereGetComputeResourcesRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }
}
