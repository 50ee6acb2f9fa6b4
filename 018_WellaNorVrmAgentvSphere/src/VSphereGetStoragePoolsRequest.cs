/*
 * Lists the datastores and datastore clusters under the endpoint's compute resource into
 * StoragePools. ExecuteImpl fetches both kinds of object in one property request and then makes
 * two passes. The first pass builds a DatastoreCluster for each storage pod and indexes it in
 * datastoreClusterMap. The second builds datastores, and CreateStoragePool either attaches each
 * one to its cluster or returns it as a top-level pool. Pods must be processed first, since a
 * datastore can only be attached to a cluster already in the map. Every top-level entry gets the
 * compute resource's id as ParentIdentity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.vSphere;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;
using VSphereInterface = Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereGetStoragePoolsRequest : VSphereQueryRequest<VSphereGetStoragePoolsRequestData>
   {
      private readonly ManagementObjectCollection<StoragePool> _storagePools = new ManagementObjectCollection<StoragePool>();
      public ManagementObjectCollection<StoragePool> StoragePools { get { return _storagePools; } }

      /// <summary>
      /// Keyed by storage pod managed-object id; filled in the first pass and read in the second,
      /// and Add throws if the same id appears twice.
      /// </summary>
      private readonly Dictionary<string, DatastoreCluster> datastoreClusterMap = new Dictionary<string, DatastoreCluster>();

      public VSphereGetStoragePoolsRequest(VSphereGetStoragePoolsRequestData requestData, VSphereHypervisorData hypervisorData, VSphereInterface.VSphereServer vsphereServer) : base(requestData, hypervisorData, vsphereServer) { }

      /// <summary>
      /// Case-insensitive parse of the datastore type string into StoragePoolType.
      /// </summary>
      private StoragePoolType ParseStoragePoolType(string typeString)
      {
         var storageType = StoragePoolType.Disk;
         Enum.TryParse(typeString, true, out storageType);
         return storageType;
      }

      private StoragePool CreateStoragePool(ObjectContent objectContent)
      {
         var objectContentProperties = objectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);

         object isAccessibleRaw;
         // A datastore without an accessible property is treated as accessible; one reported as
         // inaccessible is logged and skipped by returning null.
         if (objectContentProperties.TryGetValue(VSphereInterface.ManagedObjectProperty.Datastore.Accessible.Path, out isAccessibleRaw))
         {
            if (!(bool)isAccessibleRaw)
            {
               Logs.WriteInfoFormatted("Skipping inaccessible Datastore {0}", objectContent.obj.Value);
               return null;
            }
         }

         var name = (string)objectContentProperties[VSphereInterface.ManagedObjectProperty.Datastore.Name.Path];
         var identity = (string)objectContentProperties[VSphereInterface.ManagedObjectProperty.Datastore.Identity.Path];
         // Used is size minus free: a size of 500 with 120 free gives Used 380 and LargestFreeSize
         // 120.
         var size = (long)objectContentProperties[VSphereInterface.ManagedObjectProperty.Datastore.Size.Path];
         var free = (long)objectContentProperties[VSphereInterface.ManagedObjectProperty.Datastore.Free.Path];
         var type = (string)objectContentProperties[VSphereInterface.ManagedObjectProperty.Datastore.Type.Path];

         var pool = new StoragePool(name, null)
         {
            Identity = identity,
            Size = size,
            Used = size - free,
            LargestFreeSize = free,
            ExternalReferenceId = objectContent.obj.Value,
            StoragePoolType = ParseStoragePoolType(type)
         };

         if (pool.StoragePoolType == StoragePoolType.ThinVolume)
         {
            // Keeps the text from the second slash of the last "//". "x//y" gives "/y", and an
            // identity without "//" gives LastIndexOf -1, so the whole string is kept.
            pool.NameInStorageArray = pool.Identity.Substring(pool.Identity.LastIndexOf("//") + 1);
         }

         // Each pool gets one non-bootable persistent disk of the full datastore size.
         var disk = new Disk(name, null, (ulong)size, DiskMode.Persistent, BootableType.NotBootable);
         pool.Disks.Add(disk);

         // We check to see if the storage resides in a storage cluster or not.
         var parentMoRef = (ManagedObjectReference)objectContentProperties[VSphereInterface.ManagedObjectProperty.Datastore.Parent.Path];
         DatastoreCluster storageCluster;
         // Only a parent that is a storage pod already in the map takes the datastore as a child.
         // In that case null is returned so it is not also listed at top level; otherwise the
         // datastore stays top-level.
         if (parentMoRef.type == Evteto.VSphereInterface.ManagedObjectTypeExtensions.ToTypeString(Evteto.VSphereInterface.ManagedObjectType.StoragePod)
            && datastoreClusterMap.TryGetValue(parentMoRef.Value, out storageCluster))
         {
            storageCluster.AddChild(pool);
            return null;
         }
         else
         {
            return pool;
         }
      }

      /// <summary>
      /// Builds a cluster from pod properties. LargestFreeSize is always 0, and DefaultVmBehavior
      /// is read only when SDRS is enabled, otherwise it is empty. VmDrsInfo is keyed by VM id;
      /// entries without a VM are dropped, and duplicate VM ids make ToDictionary throw.
      /// </summary>
      private DatastoreCluster CreateDatastoreCluster(ObjectContent objectContent)
      {
         var objectContentProperties = objectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);
         var name = (string)objectContentProperties[VSphereInterface.ManagedObjectProperty.StoragePod.Name.Path];
         var size = (long)objectContentProperties[VSphereInterface.ManagedObjectProperty.StoragePod.Size.Path];
         var free = (long)objectContentProperties[VSphereInterface.ManagedObjectProperty.StoragePod.Free.Path];
         var storageDrsvmConfig = (StorageDrsVmConfigInfo[])objectContentProperties[VSphereInterface.ManagedObjectProperty.StoragePod.VmConfig.Path];
         var isSdrsEnabled = (bool)objectContentProperties[VSphereInterface.ManagedObjectProperty.StoragePod.IsSDRSEnabled.Path];
         string defaultVmBehavior = string.Empty;
         if (isSdrsEnabled)
         {
            defaultVmBehavior = (string)objectContentProperties[VSphereInterface.ManagedObjectProperty.StoragePod.DefaultVmBehavior.Path];
         }
         return new DatastoreCluster(name, null)
         {
            Identity = name,
            StoragePoolType = StoragePoolType.StorageCluster,
            Size = size,
            Used = size - free,
            LargestFreeSize = 0,
            IsSdrsEnabled = isSdrsEnabled,
            ExternalReferenceId = objectContent.obj.Value,
            DefaultVmBehavior = defaultVmBehavior,
            VmDrsInfo = storageDrsvmConfig.Where(c => c.vm != null).ToDictionary(c => c.vm.Value)
         };
      }

      protected override void ExecuteImpl()
      {
         var computeResourceMoRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);
         FindHostByUuid(ref computeResourceMoRef);

         List<ObjectContent> objectContents = new List<ObjectContent>();

         VSphereInterface.PropertyFetcher propertyFetcher = VSphereServer.PropertyFetcher;
         // One traversal spec from the compute resource to its datastores, with one property set
         // for storage pods and one for datastores.
         var objectSpec = new[] { VSphereInterface.PropertyFetcher.TraverseComputeResourceToDatastore(computeResourceMoRef) };
         var properties = new[]
         {
            VSphereInterface.PropertyFetcher.Properties(
               VSphereInterface.ManagedObjectProperty.StoragePod.Name,
               VSphereInterface.ManagedObjectProperty.StoragePod.Size,
               VSphereInterface.ManagedObjectProperty.StoragePod.Free,
               VSphereInterface.ManagedObjectProperty.StoragePod.IsSDRSEnabled,
               VSphereInterface.ManagedObjectProperty.StoragePod.VmConfig,
               VSphereInterface.ManagedObjectProperty.StoragePod.DefaultVmBehavior),
            VSphereInterface.PropertyFetcher.Properties(
               VSphereInterface.ManagedObjectProperty.Datastore.Name,
               VSphereInterface.ManagedObjectProperty.Datastore.Free,
               VSphereInterface.ManagedObjectProperty.Datastore.Identity,
               VSphereInterface.ManagedObjectProperty.Datastore.Size,
               VSphereInterface.ManagedObjectProperty.Datastore.Type,
               VSphereInterface.ManagedObjectProperty.Datastore.Accessible,
               VSphereInterface.ManagedObjectProperty.Datastore.Parent)
         };

         // The callback only collects results, so the two passes below can run in the required
         // order after the fetch completes.
         propertyFetcher.GetPropertiesAsync(objectSpec, properties, objectContent => { objectContents.Add(objectContent); })
            .Wait();

         objectContents.Where(objectContent => objectContent.obj.type == Evteto.VSphereInterface.ManagedObjectTypeExtensions.ToTypeString(Evteto.VSphereInterface.ManagedObjectType.StoragePod)).
                        ToList().
                        ForEach(objectContent =>
                        {
                           var datastoreCluster = CreateDatastoreCluster(objectContent);
                           datastoreCluster.ParentIdentity = computeResourceMoRef.Value;
                           _storagePools.Add(datastoreCluster);
                           datastoreClusterMap.Add(objectContent.obj.Value, datastoreCluster);
                        });

         // Every object that is not a storage pod is handled as a datastore.
         objectContents.Where(objectContent => objectContent.obj.type != Evteto.VSphereInterface.ManagedObjectTypeExtensions.ToTypeString(Evteto.VSphereInterface.ManagedObjectType.StoragePod)).
                        ToList().
                        ForEach(objectContent =>
                        {
                           var storagePool = CreateStoragePool(objectContent);
                           // Null means the datastore was inaccessible or was already attached to
                           // its cluster.
                           if (storagePool != null)
                           {
                              storagePool.ParentIdentity = computeResourceMoRef.Value;
                              _storagePools.Add(storagePool);
                           }
                        });
      }
   }
}
