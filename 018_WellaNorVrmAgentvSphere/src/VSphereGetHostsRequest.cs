/*
 * Queries vSphere for the hosts under the management endpoint. ExecuteImpl resolves the endpoint,
 * traverses its compute resource to hosts and builds a Host for each host that is connected and
 * not in maintenance mode. Each Host gets its datastores, resource pools and networks through the
 * protected helpers, which the cluster request also reuses. Every property fetch ends with Wait,
 * so callbacks have filled the shared collections and local sets before a method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Repository.Tracking;
using EvteTo.vSphere;
using Evteto.VSphereInterface;
using ManagedObjectProperty = Evteto.VSphereInterface.ManagedObjectProperty;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Returns the hosts under the management endpoint that are connected and
    /// not in maintenance mode. 
    /// </summary>
    internal class VSphereGetHostsRequest : VSphereQueryRequest<HypervisorQueryRequestData>
    {
        /// <summary>
        /// Exposes the inherited ServiceContent of the current connection.
        /// </summary>
        public ServiceContent GetSession()
        {
            return ServiceContent;
        }

        /// <summary>
        /// Filled by ExecuteImpl; hosts that fail the connection or maintenance checks are logged
        /// and not added.
        /// </summary>
        public ManagementObjectCollection<Host> Hosts
        {
            get { return _hosts; }
        }
        private readonly ManagementObjectCollection<Host> _hosts = new ManagementObjectCollection<Host>();

        public VSphereGetHostsRequest(HypervisorQueryRequestData requestData, VSphereHypervisorData hypervisorData, Evteto.VSphereInterface.VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {

        }

        /// <summary>
        /// Returns a collection of Network References. We query each host in 
        /// the cluster (converted to a list of hosts), and stuff each network object to 
        /// an object set containing unique network objects. Then we remove those networks 
        /// that are not in the set all hosts. I.e. One host might be connected  
        /// to a network that other hosts in the cluster aren't connected to. 
        /// </summary>
        protected List<string> GetNetworkIdentitiesForCompute(ManagedObjectReference computeResourceMoRef)
        {
            // wideNetworks keeps the intersection of host networks and allNetworks keeps the
            // union. Their difference is the set of networks that only some hosts reach.
            var wideNetworks = new HashSet<string>();
            var allNetworks = new HashSet<string>();
            // The first host not in maintenance mode seeds the intersection; starting the
            // intersection from an empty set would always leave it empty.
            var isFirstHost = true;

            VSphereServer.PropertyFetcher.GetPropertiesAsync(
                new[] { Evteto.VSphereInterface.PropertyFetcher.TraverseComputeResourceToHosts(computeResourceMoRef) },
                new []
                {
                    Evteto.VSphereInterface.PropertyFetcher.Properties(
                            Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.Network,
                            Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.InMaintenanceMode)
                },
                (hsObjectContent =>
                    {
                        var properties = hsObjectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);

                        // A host in maintenance mode is skipped before the first-host check, so it
                        // neither seeds nor narrows the intersection.
                        if ((bool)properties[ManagedObjectProperty.HostSystem.InMaintenanceMode.Path])
                        {
                            // If the host is in maintenance mode, then its networks
                            // don't count.
                            return;
                        }

                        var dataStoreIds = ((ManagedObjectReference[])properties[ManagedObjectProperty.HostSystem.Network.Path]).Select(networkRef => networkRef.Value);

                        if (isFirstHost)
                        {
                            isFirstHost = false;
                            allNetworks.UnionWith(dataStoreIds);
                            wideNetworks.UnionWith(dataStoreIds);
                        }
                        else
                        {
                            allNetworks.UnionWith(dataStoreIds);
                            // Example: host A has {n1, n2} and host B has {n2, n3}. This gives all
                            // {n1, n2, n3} and wide {n2}, so n1 and n3 are logged and only n2 is
                            // returned.
                            wideNetworks.IntersectWith(dataStoreIds);
                        }

                    })).Wait();

            // Except is lazy and is evaluated by Any and again by Join.
            var narrowNetworkNames = allNetworks.Except(wideNetworks);

            if (narrowNetworkNames.Any())
            {
                string message = string.Format(Resource.NetworkNotAvailableAllHostsTemplate, string.Join(", ", narrowNetworkNames), computeResourceMoRef.Value);
                Logs.WriteDebug(message);
            }

            // Returns an empty list when there are no hosts or all of them are in maintenance
            // mode.
            return wideNetworks.ToList();
        }

        /// <summary>
        /// This method queries the resource pool by moRef on the cluster
        /// and returns the identities of the resource pools found. 
        /// </summary>
        protected List<string> GetResourcePoolIdentitiesForCompute(ManagedObjectReference computeResourceMoRef)
        {
            // Collects the reference value of each resource pool reached from the compute
            // resource; the fetched Name property is not used.
            var resourcePoolIdentities = new List<string>();

            VSphereServer.PropertyFetcher.GetPropertiesAsync(
                new[] { Evteto.VSphereInterface.PropertyFetcher.TraverseComputeResourceToResourcePools(computeResourceMoRef) },
                new[] { Evteto.VSphereInterface.PropertyFetcher.Properties(
                            Evteto.VSphereInterface.ManagedObjectProperty.ResourcePool.Name) },
                (rpObjectContent =>
                {
                    // The managed object reference value, not the pool name, is used as the
                    // identity.
                    resourcePoolIdentities.Add(rpObjectContent.obj.Value);
                })).Wait();

            return resourcePoolIdentities;
        }

        /// <summary>
        /// this method loops through a list of managed object references and returns the identity of 
        /// each managed object reference and looks at it's accessible property and returns the 
        /// result. 
        /// </summary>
        protected List<string> GetStoragePoolIdentities(ManagedObjectReference[] datastoreRefs)
        {
            var storagePoolIdentities = new List<string>();

            // An empty array skips the fetch and returns an empty list; a null array makes Count
            // throw.
            if (datastoreRefs.Count() > 0)
            {
                VSphereServer.PropertyFetcher.GetPropertiesAsync(
                    Evteto.VSphereInterface.PropertyFetcher.Objects(datastoreRefs),
                    new[] { Evteto.VSphereInterface.PropertyFetcher.Properties(
                            Evteto.VSphereInterface.ManagedObjectProperty.Datastore.Identity,
                            Evteto.VSphereInterface.ManagedObjectProperty.Datastore.Accessible) },
                    (dsObjectContent) =>
                    {
                        var properties = dsObjectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);
                        // Only accessible datastores are listed, and each one is identified by its
                        // "summary.url" property value.
                        if (((bool)properties[Evteto.VSphereInterface.ManagedObjectProperty.Datastore.Accessible.Path]))
                        {
                            storagePoolIdentities.Add((string)properties["summary.url"]);
                        }
                        return;
                    }).Wait();

            }
            return storagePoolIdentities;
        }

        private Host CreateHostFromProperties(ManagedObjectReference hostRef, IDictionary<string, object> hostProperties)
        {
            // The parent is the host's compute resource. A standalone host and a cluster member
            // differ only in the parent's type, which sets IsCluster.
            var computReourceRef = (ManagedObjectReference)hostProperties[ManagedObjectProperty.HostSystem.Parent.Path];
            var host = new Host((string) hostProperties[ManagedObjectProperty.HostSystem.Name.Path], null)
                {
                    CPU = (short)hostProperties[ManagedObjectProperty.HostSystem.NumberOfSockets.Path], 
                    Identity = GetInventoryPathOfManagedObjectReference(hostRef),
                    ParentIdentity = GetInventoryPathOfManagedObjectReference(computReourceRef),
                    Memory = (long)hostProperties[ManagedObjectProperty.HostSystem.Memory.Path], 
                    HostUuid = (string)hostProperties[ManagedObjectProperty.HostSystem.Uuid.Path], 
                    IsCluster = computReourceRef.type == ManagedObjectType.ClusterComputeResource.ToTypeString(), 
                    ExternalReferenceId = hostRef.Value,
                    IsTpmEnabled = (bool)hostProperties[ManagedObjectProperty.HostSystem.TpmSupported.Path]
                };

            // Each host triggers three more fetches: its own datastores, then the resource pools
            // and networks of its parent compute resource. A host in a cluster therefore gets the
            // cluster-wide network list, not just its own networks.
            host.StoragePoolIdentities.AddRange(
                GetStoragePoolIdentities(
                    (ManagedObjectReference[])hostProperties[ManagedObjectProperty.HostSystem.DataStore.Path]));
            host.ResourcePoolIdentities.AddRange(
                GetResourcePoolIdentitiesForCompute(computReourceRef));
            host.NetworkIdentities.AddRange(
                GetNetworkIdentitiesForCompute(computReourceRef));


            return host;
        }
        protected override void ExecuteImpl()
        {
            var moRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);

            // If the endpoint points straight to a host as opposed to a cluster
            // then we can't find a MoRef by inventory path. 
            FindHostByUuid(ref moRef);

            // No type check is made here, so any resolved reference is traversed to hosts.
            VSphereServer.PropertyFetcher.GetPropertiesAsync(
                new[] { Evteto.VSphereInterface.PropertyFetcher.TraverseComputeResourceToHosts(moRef) },
                new[] { Evteto.VSphereInterface.PropertyFetcher.Properties(
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.Name,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.Parent,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.ConnectionState,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.InMaintenanceMode,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.NumberOfSockets,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.Memory,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.Uuid,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.DataStore,
                        Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.TpmSupported)
                },
                (hsObjectContent) =>
                    {
                        var hsProperties = hsObjectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);
                        // A disconnected host is logged and dropped. A host in maintenance mode is
                        // logged with its datastore references and dropped. Only the remaining
                        // hosts reach CreateHostFromProperties.
                        if ((HostSystemConnectionState)hsProperties[ManagedObjectProperty.HostSystem.ConnectionState.Path] != HostSystemConnectionState.connected)
                        {
                            Logs.WriteDebugFormatted(Resource.HostDisconnectedTemplate, hsProperties[ManagedObjectProperty.HostSystem.Name.Path], hsObjectContent.obj.Value);
                        }
                        else if (((bool)hsProperties[ManagedObjectProperty.HostSystem.InMaintenanceMode.Path]))
                        {
                            Logs.WriteDebugFormatted(Resource.HostInMaintenanceModeTemplate, string.Join(", ", ((ManagedObjectReference[])hsProperties[ManagedObjectProperty.HostSystem.DataStore.Path]).Select(d => d.Value)), hsProperties[ManagedObjectProperty.HostSystem.Name.Path]);
                        }
                        else
                        {
                            Hosts.Add(CreateHostFromProperties(hsObjectContent.obj, hsProperties));
                        }
                    }).Wait();
        }
    }
}
