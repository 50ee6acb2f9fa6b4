/*
 * Finds one virtual machine by exact name and loads its full properties into Machine.
 * GetMachineMoRef widens the search in three stages: the hosts of the endpoint's compute resource,
 * then the VM folder of the enclosing datacenter, then the whole inventory from the root folder. A
 * stage with exactly one match ends the search, and more than one match at any stage throws.
 * ExecuteImpl then traverses the chosen machine for its complete property set and, for a template,
 * replaces its identity with its inventory path.
 */
using WellaNor.Vrm.Agent.vSphere.Exceptions;
using System.Collections.Generic;
using System.Linq;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetMachineByNameRequest : VSphereGetMachinesRequest<VSphereGetMachineByNameRequestData>
    {
        /// <summary>
        /// Stays null until ExecuteImpl finishes building it from the traversed property
        /// dictionary.
        /// </summary>
        public VSphereVirtualMachine Machine { get; private set; }

        public VSphereGetMachineByNameRequest(VSphereGetMachineByNameRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        /// <summary>
        /// Resolves the datacenter that holds the endpoint's compute resource; used by the second
        /// search stage.
        /// </summary>
        private ManagedObjectReference GetDatacenterMoRef()
        {
            var computeResourceMoRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);
            // The reference is passed by ref, so FindHostByUuid can substitute a different one
            // before the null check below.
            FindHostByUuid(ref computeResourceMoRef);

            if (computeResourceMoRef == null)
            {
                var message = string.Format(Resource.CannotFindComputeResource, RequestData.ManagementEndpoint.Identity);
                throw new System.NullReferenceException(message);
            }

            // Walks up the parent chain from the compute resource to the first Datacenter
            // ancestor.
            return WalkParentsUntilType(computeResourceMoRef, "Datacenter", null);
        }

        /// <summary>
        /// Collects only the name property of VirtualMachine objects, which is all the name match
        /// needs; each result also carries the object reference under "__object__".
        /// </summary>
        private static TraversalPattern GetTraversalPattern()
        {
            var traversalPattern = new TraversalPattern();
            traversalPattern.AddType("VirtualMachine",
                new[] { "name" });
            return traversalPattern;
        }

        private List<ManagedObjectReference> GetClusterHostMoRefs(ManagedObjectReference computeResourceMoRef)
        {
            var hostMoRefs = new List<ManagedObjectReference>();
            hostMoRefs.AddRange(
                GetManagedObjectReferenceProperty<ManagedObjectReference[]>(computeResourceMoRef, "host"));
            return hostMoRefs;
        }

        /// <summary>
        /// Returns the search roots for the first stage: the host itself for a HostSystem endpoint,
        /// or every member host for a cluster. It is virtual, so subclasses can supply other roots.
        /// </summary>
        protected virtual List<ManagedObjectReference> GetStartingMoRefs()
        {
            var managedObjectReferences = new List<ManagedObjectReference>();
            var computeResourceMoRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);

            if (computeResourceMoRef == null)
            {
                var message = string.Format(Resource.ManagedObjRefNotFound,
                    RequestData.ManagementEndpoint.Name);
                throw new ManagedObjectReferenceNotFoundException(message);
            }

            // For example, a cluster with three hosts yields three roots, and each is searched
            // separately.
            switch (computeResourceMoRef.type)
            {
                case "HostSystem":
                    managedObjectReferences.Add(computeResourceMoRef);
                    break;
                case "ClusterComputeResource":
                    managedObjectReferences.AddRange(GetClusterHostMoRefs(computeResourceMoRef));
                    break;
                // Any other reference type is rejected with the reference value and the endpoint
                // identity in the message.
                default:
                    throw new System.ArgumentException(
                        string.Format("Invalid datacollection moref [{0}] for {1}",
                            computeResourceMoRef.Value,
                            RequestData.ManagementEndpoint.Identity));
            }
            return managedObjectReferences;
        }

        /// <summary>
        /// Traverses from the root along the given path, keeps items whose name equals
        /// RequestData.Name with ordinal, case-sensitive comparison, and returns their references.
        /// Items without a name are skipped.
        /// </summary>
        private List<ManagedObjectReference> GetMachineMoRefs(ManagedObjectReference startingMoRef, TraversalPath traversalPath)
        {
            var traverser = CreateTraverser(startingMoRef);
            var dynamicPropertyCollection = traverser.Traverse(traversalPath, GetTraversalPattern());
            var machines =
                dynamicPropertyCollection.Where(item => item.ContainsKey("name") && (string)item["name"] == RequestData.Name)
                    .Select(item => (ManagedObjectReference)item["__object__"])
                    .ToList();
            return machines;
            
        }

        /// <summary>
        /// A name shared by several machines cannot be resolved, so any count above one throws.
        /// </summary>
        private void CheckTooManyVirtualMachinesFound(int count)
        {
            if (count > 1)
            {
                string message = string.Format(Resource.CannotDisambiguateMachineTemplateByNameTemplate,RequestData.Name);
                throw new System.ArgumentException(message);
            }
        }

        /// <summary>
        /// Used only in the last stage, where no match means the name does not exist anywhere.
        /// </summary>
        private void CheckTooFewVirtualMachinesFound(int count)
        {
            if (count == 0)
            {
                string message = string.Format(Resource.CannotLocateMachineTemplateByNameTemplate, RequestData.Name, RequestData.ManagementEndpoint.Name);
                throw new System.ArgumentException(message);
            }
        }

        /// <summary>
        /// Example with hosts A and B: if A has one match and B none, the count is 1 and A's match
        /// is returned. If each host has one, the count is 2 and the call throws, even though each
        /// host list alone was unambiguous.
        /// </summary>
        private ManagedObjectReference GetMachineMoRef()
        {
            ManagedObjectReference machineMoRef = null;
            var count = 0;

            foreach (var startingMoRef in GetStartingMoRefs())
            {
                var machines = GetMachineMoRefs(startingMoRef, new TraversalPathVirtualMachines());
                // Records a match only when this root alone has exactly one. If the total ends at
                // 1, exactly one root contributed it, so machineMoRef holds that match.
                if (machines.Count == 1)
                {
                    machineMoRef = machines[0];
                }
                count += machines.Count;
            }

            if (count == 1)
            {
                return machineMoRef;
            }

            // More than one match throws here, so only a count of zero reaches the datacenter
            // stage.
            CheckTooManyVirtualMachinesFound(count);

            var datacenterMoRef = GetDatacenterMoRef();
            var datacenterMachines = GetMachineMoRefs(datacenterMoRef, new TraversalPathDatacenterVirtualMachineFolder());
            
            if (datacenterMachines.Count == 1)
            {
                return datacenterMachines[0];
            }

            // As in the first stage, only zero matches fall through to the root search.
            CheckTooManyVirtualMachinesFound(datacenterMachines.Count);

            var rootMachines = GetMachineMoRefs(ServiceContent.rootFolder, new TraversalPathRoot());
            
            // Zero is checked before more-than-one, so the return below indexes a list with
            // exactly one element.
            CheckTooFewVirtualMachinesFound(rootMachines.Count);
            
            CheckTooManyVirtualMachinesFound(rootMachines.Count);
            
            return rootMachines[0];
        }

        protected override void ExecuteImpl()
        {
            // The version check picks which property pattern is used for the full machine
            // traversal.
            var isApi5Supported = IsApiVersionSupported("5.0");

            var traverser = CreateTraverser(GetMachineMoRef());
            // An empty path with the machine as the start reads properties of the machine itself;
            // GetFirstItem takes that single result.
            var dynamicPropertyCollection = traverser.Traverse(new TraversalPath(), TraversalPattern.CreateVirtualMachineTraversalPattern(isApi5Supported));
            var dictionary = dynamicPropertyCollection.GetFirstItem();

            Machine = CreateVirtualMachineFromProperties(dictionary);

            // The key is checked first because the property may be absent; only templates get
            // their Identity replaced with the inventory path of the machine reference.
            if (dictionary.ContainsKey("config.template") &&
                (bool)dictionary["config.template"])
            {
                Machine.Identity = GetInventoryPathOfManagedObjectReference((ManagedObjectReference)dictionary["__object__"], null);
            }
        }
    }
}
