/*
 * Carries the management endpoint whose datastores and datastore clusters are requested.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereGetStoragePoolsRequestData : HypervisorGetStoragePoolsRequestData
   {
      public VSphereGetStoragePoolsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint) { }
   }
}
