// Stand-in for the vendor's vSphere wrapper library (Evteto.VSphereInterface): the property
// fetcher, which runs property-collector queries (with the usual inventory traversals) and hands
// each object found to a callback, and the collection that turns the results into dictionaries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvteTo.vSphere;

namespace Evteto.VSphereInterface
{
    public class PropertyFetcher
    {
        private readonly VSphereServer server;

        internal PropertyFetcher(VSphereServer server)
        {
            this.server = server;
        }

        public Task GetPropertiesAsync(ObjectSpec objectSpec, PropertySpec propertySpec, Action<ObjectContent> handler)
        {
            return GetPropertiesAsync(new[] { objectSpec }, new[] { propertySpec }, handler);
        }

        /// <summary>
        /// Runs the query and calls the handler for each object; a failure of either ends the task
        /// faulted, so waiting on it throws.
        /// </summary>
        public Task GetPropertiesAsync(ObjectSpec[] objectSpecs, PropertySpec[] propertySpecs, Action<ObjectContent> handler)
        {
            var completion = new TaskCompletionSource<object>();
            try
            {
                var content = server.GetServiceInstanceContentAsync().GetAwaiter().GetResult();
                var results = server.VimService.RetrieveProperties(content.propertyCollector, new[]
                {
                    new PropertyFilterSpec { objectSet = objectSpecs, propSet = propertySpecs }
                });
                foreach (var result in results)
                {
                    handler(result);
                }
                completion.SetResult(null);
            }
            catch (Exception e)
            {
                completion.SetException(e);
            }
            return completion.Task;
        }

        public static PropertySpec Properties(params ManagedObjectProperty[] properties)
        {
            return new PropertySpec
            {
                type = properties[0].ObjectType.ToTypeString(),
                all = false,
                allSpecified = true,
                pathSet = properties.Select(p => p.Path).ToArray()
            };
        }

        public static PropertySpec AllProperties(ManagedObjectType type)
        {
            return new PropertySpec { type = type.ToTypeString(), all = true, allSpecified = true };
        }

        public static ObjectSpec Object(ManagedObjectReference moRef)
        {
            return new ObjectSpec { obj = moRef, skip = false, skipSpecified = true };
        }

        public static ObjectSpec[] Objects(ManagedObjectReference[] moRefs)
        {
            return moRefs.Select(Object).ToArray();
        }

        private static TraversalSpec Traverse(string name, string type, string path, bool skip, params SelectionSpec[] selectSet)
        {
            return new TraversalSpec { name = name, type = type, path = path, skip = skip, skipSpecified = true, selectSet = selectSet.Length == 0 ? null : selectSet };
        }

        private static SelectionSpec Select(string name)
        {
            return new SelectionSpec { name = name };
        }

        private static ObjectSpec From(ManagedObjectReference moRef, bool skip, params SelectionSpec[] selectSet)
        {
            return new ObjectSpec { obj = moRef, skip = skip, skipSpecified = true, selectSet = selectSet };
        }

        /// <summary>The hosts of a compute resource or cluster; given a host, the hosts of its compute resource.</summary>
        public static ObjectSpec TraverseComputeResourceToHosts(ManagedObjectReference computeResource)
        {
            var toHosts = Traverse("computeResourceToHost", "ComputeResource", "host", false);
            return From(computeResource, true, toHosts, Traverse("hostToComputeResource", "HostSystem", "parent", true, Select("computeResourceToHost")));
        }

        /// <summary>All resource pools (nested ones too) of a compute resource, or of a host's compute resource.</summary>
        public static ObjectSpec TraverseComputeResourceToResourcePools(ManagedObjectReference computeResource)
        {
            var poolToPool = Traverse("resourcePoolToResourcePool", "ResourcePool", "resourcePool", false, Select("resourcePoolToResourcePool"));
            var toPool = Traverse("computeResourceToResourcePool", "ComputeResource", "resourcePool", false, poolToPool);
            return From(computeResource, true, toPool, Traverse("hostToComputeResource", "HostSystem", "parent", true, Select("computeResourceToResourcePool")));
        }

        /// <summary>The machines and templates registered on the hosts of a compute resource, or on a host.</summary>
        public static ObjectSpec TraverseComputeResourceToVirtualMachines(ManagedObjectReference computeResource)
        {
            var hostToVm = Traverse("hostToVirtualMachine", "HostSystem", "vm", false);
            return From(computeResource, true, hostToVm, Traverse("computeResourceToHost", "ComputeResource", "host", true, Select("hostToVirtualMachine")));
        }

        /// <summary>The datastores of a compute resource (or host) and the datastore clusters they belong to.</summary>
        public static ObjectSpec TraverseComputeResourceToDatastore(ManagedObjectReference computeResource)
        {
            var datastoreToPod = Traverse("datastoreToParent", "Datastore", "parent", false);
            return From(computeResource, true,
                Traverse("computeResourceToDatastore", "ComputeResource", "datastore", false, datastoreToPod),
                Traverse("hostToDatastore", "HostSystem", "datastore", false, Select("datastoreToParent")));
        }

        /// <summary>A compute resource itself, or every compute resource under a folder or datacenter.</summary>
        public static ObjectSpec TraverseRootToComputeResources(ManagedObjectReference start)
        {
            var visitFolders = Traverse("visitFolders", "Folder", "childEntity", false, Select("visitFolders"), Select("datacenterToHostFolder"));
            var toHostFolder = Traverse("datacenterToHostFolder", "Datacenter", "hostFolder", false, Select("visitFolders"));
            return From(start, false, visitFolders, toHostFolder);
        }

        public static ObjectSpec TraverseRootToDatacenters(ManagedObjectReference rootFolder, bool skipRoot)
        {
            return From(rootFolder, skipRoot, Traverse("visitFolders", "Folder", "childEntity", false, Select("visitFolders")));
        }

        public ObjectSpec TraverseDatacenterToNetworks(ManagedObjectReference datacenter, bool skipDatacenter)
        {
            return From(datacenter, skipDatacenter, Traverse("datacenterToNetwork", "Datacenter", "network", false));
        }
    }

    /// <summary>
    /// The objects of a query, one dictionary each: property path to value, plus "__object__" for
    /// the object's reference.
    /// </summary>
    public class DynamicPropertyCollection : List<Dictionary<string, object>>
    {
        public DynamicPropertyCollection(IEnumerable<ObjectContent> objectContents)
        {
            foreach (var objectContent in objectContents)
            {
                var properties = (objectContent.propSet ?? new DynamicProperty[0]).ToDictionary(p => p.name, p => p.val);
                properties["__object__"] = objectContent.obj;
                Add(properties);
            }
        }

        public Dictionary<string, object> GetFirstItem()
        {
            return Count == 0 ? null : this[0];
        }
    }
}
