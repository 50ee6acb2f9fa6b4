/*
 * Builds a list of vSphere hosts and clusters from the ComputeResource objects found by an
 * inventory traversal. ExecuteImpl calls EnumerateComputeResource, which fetches the "host" and
 * "name" properties of each resource. It passes each resource to
 * EnumerateResourcesInComputeResource, which chooses the reference to build from.
 * CreateHostFromComputeResource then turns that reference into a Host or a Cluster. Every result
 * is appended to the shared Hosts collection, which starts empty in the constructor.
 */
using System;
using System.Collections.Generic;
using WellaNor.Vrm.Agent.vSphere;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetComputeResourcesRequest : VSphereQueryRequest<HypervisorQueryRequestData>
    {
        public VSphereGetComputeResourcesRequest(HypervisorQueryRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer )
            : base(requestData, hypervisorData, vsphereServer)
        {
            // Hosts starts empty, and the methods below only add to it, so it collects the results
            // across all the compute resources.
            Hosts = new ManagementObjectCollection<Host>();
        }

        public ManagementObjectCollection<Host> Hosts { get; private set; }

        /// <summary>
        /// Traverses from the given reference with the host traversal pattern. The callers below
        /// take only the first item of the result and read "hardware.systemInfo.uuid" from it.
        /// </summary>
        protected DynamicPropertyCollection GetHostSystemProperties(ManagedObjectReference hostSytemMoRef)
        {
            Traverser traverser = CreateTraverser(hostSytemMoRef);

            return traverser.Traverse(
                new TraversalPath(),
                TraversalPattern.CreateHostTraversalPattern());
        }

        /// <summary>
        /// The displayed name always comes from the compute resource's properties, while the
        /// identity, datacenter and UUID are looked up from hostSystemMoRef, whose type selects the
        /// branch.
        /// </summary>
        private void CreateHostFromComputeResource(Dictionary<string, object> computeResourceProperties, ManagedObjectReference hostSystemMoRef)
        {
            // Assumption:
            // This function is called for every ComputeResource -> ( HostSystem | ClusterComputeResource ) mapping. The mapping has already been checked
            // to ensure its correctness.  This function uses these preconditions to avoid re-validating the mapping.

            string hostName = (string)computeResourceProperties["name"];
            string identity = GetInventoryPathOfManagedObjectReference(hostSystemMoRef, hostName);
            string datacenterId = GetInventoryDatacenterExternalReferenceId(hostSystemMoRef);
            Host newHost;
            ManagedObjectReference parentMoRef;

            // Populate the host data
            switch (hostSystemMoRef.type)
            {
                // The HostSystem and ComputeResource branches build the same non-cluster Host.
                // ParentIdentity is set only when WalkParentsUntilType finds an ancestor of type
                // ComputeResource or ClusterComputeResource; otherwise it stays unset.
                case "HostSystem":
                    // compute resource is a standalone host
                    Dictionary<string, object> hostSystemProperties = GetHostSystemProperties(hostSystemMoRef).GetFirstItem();

                    string hostUuid = (string)hostSystemProperties["hardware.systemInfo.uuid"];

                    newHost = new Host(hostName, null);
                    newHost.Identity = identity;
                    newHost.HostUuid = hostUuid;
                    newHost.IsCluster = false;

                    newHost.DatacenterExternalReferenceId = datacenterId;
                    newHost.ExternalReferenceId = hostSystemMoRef.Value;

                    newHost.HostUuid = hostUuid;

                    parentMoRef = WalkParentsUntilType(hostSystemMoRef, "ComputeResource", "ClusterComputeResource");

                    if (parentMoRef != null)
                    {
                        string parentIdentity = GetInventoryPathOfManagedObjectReference(parentMoRef, null);
                        newHost.ParentIdentity = parentIdentity;
                    }
                    break;

                case "ComputeResource":
                    // compute resource is a standalone host
                    hostSystemProperties = GetHostSystemProperties(hostSystemMoRef).GetFirstItem();

                    hostUuid = (string)hostSystemProperties["hardware.systemInfo.uuid"];

                    newHost = new Host(hostName, null);
                    newHost.Identity = identity;
                    newHost.HostUuid = hostUuid;
                    newHost.IsCluster = false;

                    newHost.DatacenterExternalReferenceId = datacenterId;
                    newHost.ExternalReferenceId = hostSystemMoRef.Value;

                    newHost.HostUuid = hostUuid;

                    parentMoRef = WalkParentsUntilType(hostSystemMoRef, "ComputeResource", "ClusterComputeResource");

                    if (parentMoRef != null)
                    {
                        string parentIdentity = GetInventoryPathOfManagedObjectReference(parentMoRef, null);
                        newHost.ParentIdentity = parentIdentity;
                    }

                    break;

                // A cluster is added right away and the method returns, so it gets no HostUuid or
                // ParentIdentity and skips SetExternalReferenceId below.
                case "ClusterComputeResource":
                    // compute resource is a cluster of hosts
                    Hosts.Add(new Cluster(hostName, null)
                    {
                        Identity = identity,
                        IsCluster = true,
                        DatacenterExternalReferenceId = datacenterId,
                        ExternalReferenceId = hostSystemMoRef.Value,
                    });

                    return;

                // Any other reference type throws ArgumentException, and EnumerateComputeResource
                // then wraps it with the resource name.
                default:
                    string errorText = string.Format(Resource.IllegalManagedObjectReferenceTypeTemplate, hostSystemMoRef.type);
                    throw new ArgumentException(errorText);
            }

            // Common code for registering the host

            SetExternalReferenceId(newHost, computeResourceProperties, hostSystemMoRef);

            Hosts.Add(newHost);
        }
        
        /// <summary>
        /// "__object__" is the reference to the compute resource itself, and "host" is the array of
        /// host references it contains.
        /// </summary>
        protected virtual void EnumerateResourcesInComputeResource(Dictionary<string, object> computeResourceProperties)
        {
            ManagedObjectReference hostSystemMoRef = (ManagedObjectReference)computeResourceProperties["__object__"];
            ManagedObjectReference[] uniqueHostSystemMoRefs = (ManagedObjectReference[])computeResourceProperties["host"];

            switch (hostSystemMoRef.type)
            {
                 case "ComputeResource":
                    // A standalone compute resource is built from the first entry of its host
                    // array. If that array is empty, the index throws, and the caller wraps the
                    // exception with the resource name.
                    CreateHostFromComputeResource(computeResourceProperties, uniqueHostSystemMoRefs[0]);
                    return;

                case "ClusterComputeResource":
                    // A cluster passes its own reference, so CreateHostFromComputeResource takes
                    // its ClusterComputeResource branch and builds a Cluster.
                    CreateHostFromComputeResource(computeResourceProperties, hostSystemMoRef);
                    return;

                default:
                    string errorText = string.Format(Resource.IllegalManagedObjectReferenceTypeTemplate, hostSystemMoRef.type);
                    throw new ArgumentException(errorText);
            }
        }

        protected void EnumerateComputeResource()
        {
            Traverser traverser = CreateTraverser();

            // This yields one property dictionary per compute resource, and each dictionary holds
            // the "host" and "name" values requested here.
            DynamicPropertyCollection resourceProperties = traverser.Traverse(
                new TraversalPathComputeResources(),
                "ComputeResource",
                new [] { "host", "name" } );

            foreach (Dictionary<string, object> thisResource in resourceProperties)
            {
                // Starting name at "" means that if reading "name" fails, the error message is
                // still formatted, with an empty name.
                string name = "";

                try
                {
                    name = (string) thisResource["name"];
                    EnumerateResourcesInComputeResource(thisResource);
                }
                catch (Exception ex)
                {
                    // The first failing resource ends the whole loop. Hosts added before the
                    // failure stay in Hosts.
                    throw new Exception(string.Format(Resource.ErrorProcessingComputeResource, name), ex);
                }
            }
        }

        protected override void ExecuteImpl()
        {
            EnumerateComputeResource();
        }
    }
}
