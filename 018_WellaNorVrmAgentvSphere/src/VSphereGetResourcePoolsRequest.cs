/*
 * Lists the resource pools below the endpoint's compute resource into ResourcePools, recording
 * each pool's name, id and parent. ExecuteImpl resolves the compute resource by inventory path and
 * passes it through FindHostByUuid. It then fetches name and parent for the pools and adds one
 * ResourcePool per returned object. It blocks on Wait until the fetch task completes.
 */
using System.Linq;
using EvteTo.vSphere;
using VSphereInterface = Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereGetResourcePoolsRequest : VSphereQueryRequest<VSphereGetResourcePoolsRequestData>
   {
      private readonly ManagementObjectCollection<ResourcePool> _resourcePools = new ManagementObjectCollection<ResourcePool>();
      public ManagementObjectCollection<ResourcePool> ResourcePools { get { return _resourcePools; } }

      public VSphereGetResourcePoolsRequest(VSphereGetResourcePoolsRequestData requestData, VSphereHypervisorData hypervisorData, VSphereInterface.VSphereServer vsphereServer) : base(requestData, hypervisorData, vsphereServer) { }

      protected override void ExecuteImpl()
      {
         // Get Compute Resource MoRef
         var computeResourceMoRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);

         // If ESX, compute resource mo is already obtained above.  For cluster, we are done                  
         FindHostByUuid(ref computeResourceMoRef);

         VSphereInterface.PropertyFetcher propertyFetcher = VSphereServer.PropertyFetcher;
         var objectSpec = VSphereInterface.PropertyFetcher.TraverseComputeResourceToResourcePools(computeResourceMoRef);
         var properties = VSphereInterface.PropertyFetcher.Properties(
            VSphereInterface.ManagedObjectProperty.ResourcePool.Name,
            VSphereInterface.ManagedObjectProperty.ResourcePool.Parent);
         // Called once per returned pool. A missing name or parent entry makes the dictionary
         // lookup throw inside the callback.
         propertyFetcher.GetPropertiesAsync(objectSpec, properties, objectContent =>
         {
            var objectContentProperties = objectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);
            var moRef = objectContent.obj;
            var name = (string)objectContentProperties[VSphereInterface.ManagedObjectProperty.ResourcePool.Name.Path];
            var parentMoRef = (ManagedObjectReference)objectContentProperties[VSphereInterface.ManagedObjectProperty.ResourcePool.Parent.Path];
            var resourcePool = new ResourcePool(name, null)
            {
               Identity = moRef.Value,
               ParentIdentity = GetInventoryPathOfManagedObjectReference(parentMoRef, null)
            };
            ResourcePools.Add(resourcePool);
         }).Wait();
      }
   }
}
