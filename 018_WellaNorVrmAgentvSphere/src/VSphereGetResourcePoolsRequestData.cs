/*
 * Carries the management endpoint whose resource pools are requested.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereGetResourcePoolsRequestData : HypervisorQueryRequestData
   {
      public VSphereGetResourcePoolsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint) { }
   }
}
