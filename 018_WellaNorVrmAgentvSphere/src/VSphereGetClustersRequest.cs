/*
 * Describes the cluster that the management endpoint resolves to. The request reuses the inherited
 * host-request helpers for the network, datastore and resource pool lookups and replaces only
 * ExecuteImpl. ExecuteImpl resolves the endpoint to a managed object reference and stops unless it
 * is a ClusterComputeResource. Otherwise it fetches the cluster's properties and calls
 * CreateCluster for each returned object. CreateCluster fills identity lists, sums host capacity
 * through AggregateHostPropertiesOntoCluster and appends the result to Clusters. Every fetch is
 * awaited with Wait, so Clusters is complete once ExecuteImpl returns.
 */
using System;
using System.Collections.Generic;
using EvteTo.vSphere;
using Evteto.VSphereInterface;
using WellaNor.Vrm.Agent.Common;
using System.Linq;
using WellaNor.Repository.Tracking;
using ManagedObjectProperty = Evteto.VSphereInterface.ManagedObjectProperty;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// GetClustersRequest returns the clusters found from the management
    /// endpoint, when the endpoint points to a cluster. 
    /// </summary>
    internal class VSphereGetClustersRequest : VSphereGetHostsRequest
    {
        public ManagementObjectCollection<Cluster> Clusters
        {
            get { return _clusters; }
        }
        /// <summary>
        /// Holds the result of ExecuteImpl; it stays empty when the endpoint does not resolve to a
        /// cluster.
        /// </summary>
        private readonly ManagementObjectCollection<Cluster> _clusters = new ManagementObjectCollection<Cluster>();

        public VSphereGetClustersRequest(HypervisorQueryRequestData requestData, VSphereHypervisorData hypervisorData, Evteto.VSphereInterface.VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        /// <summary>
        /// Aggregates various interesting properties of hosts onto the cluster 
        /// object. 
        /// </summary>
        private void AggregateHostPropertiesOntoCluster(Cluster cluster, ManagedObjectReference[] hostRefs)
        {
            // Nothing to do if the list of hosts is empty. 
            if (hostRefs.Count() == 0)
            {
                return;
            }

            // Starts true so that the first eligible host sets IsTpmEnabled; after that it follows
            // the running result.
            var lookForTpmEnablement = true;

            VSphereServer.PropertyFetcher.GetPropertiesAsync(
                    Evteto.VSphereInterface.PropertyFetcher.Objects(hostRefs),
                    new[] { Evteto.VSphereInterface.PropertyFetcher.Properties(
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.Name,
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.ConnectionState,
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.InMaintenanceMode,
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.NumberOfSockets,
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.Memory,
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.MemoryUsedMB,
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.TpmSupported,
                              Evteto.VSphereInterface.ManagedObjectProperty.HostSystem.DataStore)
                    },
                    (objectContent) =>
                        {
                            // A host returned without properties is logged and skipped, so it adds
                            // nothing to the totals.
                            if (objectContent.propSet == null)
                            {
                                Logs.WriteDebugFormatted("objectContent.propSet was null for host {0}", objectContent.obj.Value);
                                return;
                            }
                            var properties = objectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);

                            // Only hosts that are connected and not in maintenance mode are
                            // counted. Each cast assumes the property is present, because a
                            // missing key makes the dictionary indexer throw KeyNotFoundException.
                            if ((HostSystemConnectionState)properties[ManagedObjectProperty.HostSystem.ConnectionState.Path] != HostSystemConnectionState.connected)
                            {
                                Logs.WriteDebugFormatted(Resource.HostDisconnectedTemplate, properties[ManagedObjectProperty.HostSystem.Name.Path], objectContent.obj.Value);
                            }
                            else if (((bool)properties[ManagedObjectProperty.HostSystem.InMaintenanceMode.Path]))
                            {
                                Logs.WriteDebugFormatted(Resource.HostInMaintenanceModeTemplate, string.Join(", ", ((ManagedObjectReference[])properties[ManagedObjectProperty.HostSystem.DataStore.Path]).Select(d => d.Value)), properties[ManagedObjectProperty.HostSystem.Name.Path]);
                            }
                            else
                            {
                                // CPU sums socket counts, not cores. For example, hosts with 2 and
                                // 4 sockets give the cluster 6.
                                cluster.CPU += (short)properties[ManagedObjectProperty.HostSystem.NumberOfSockets.Path];
                                cluster.Memory += (long)properties[ManagedObjectProperty.HostSystem.Memory.Path];

                                object memUsedObj;
                                if(properties.TryGetValue(ManagedObjectProperty.HostSystem.MemoryUsedMB.Path, out memUsedObj))
                                {
                                    // Converts megabytes to bytes, so 2048 MB adds 2,147,483,648.
                                    // Multiplying by long literals keeps the product in long
                                    // arithmetic, and a host without this property adds nothing.
                                    cluster.MemoryUsed += (int) memUsedObj*1024L*1024L;
                                }

                                // Once any eligible host reports false, the check stops and
                                // IsTpmEnabled stays false. Hosts reporting true, false, true end
                                // at false, so the flag is true only when every checked host
                                // supports TPM.
                                if (lookForTpmEnablement)
                                {
                                    cluster.IsTpmEnabled = (bool)properties[ManagedObjectProperty.HostSystem.TpmSupported.Path];

                                    lookForTpmEnablement = cluster.IsTpmEnabled;
                                }
                            }
                        }).Wait();
        }

        /// <summary>
        /// The property dictionary must hold name, configuration, host and datastore entries,
        /// because each is cast without a check.
        /// </summary>
        private void CreateCluster(ManagedObjectReference clusterRef, IDictionary<string, object> properties)
        {
            var name = (string)properties[ManagedObjectProperty.ClusterComputeResource.Name.Path];
            var computeResourceConfigurationInfo = (ClusterConfigInfo)properties[ManagedObjectProperty.ClusterComputeResource.Configuration.Path];
            var hostRefs = (ManagedObjectReference[])properties[ManagedObjectProperty.ClusterComputeResource.Host.Path];
            var datastoreRefs = (ManagedObjectReference[])properties[ManagedObjectProperty.ClusterComputeResource.DataStore.Path];

            // High availability is taken from the DAS configuration and IsDataReplicated from the
            // DRS enabled flag.
            var cluster = new Cluster(name, null)
                {
                    ExternalReferenceId = clusterRef.Value,
                    Identity = VSphereServer.GetManagedEntityInventoryPath(clusterRef),
                    IsHighlyAvailable = computeResourceConfigurationInfo.dasConfig.enabled,
                    IsDataReplicated = computeResourceConfigurationInfo.drsConfig.enabled
                };

            // Host identities include every host in the cluster, even the disconnected and
            // maintenance-mode hosts that are left out of the capacity totals below.
            cluster.HostIdentities.AddRange(hostRefs.Select(hostRef => VSphereServer.GetManagedEntityInventoryPath(hostRef)));
            cluster.NetworkIdentities.AddRange(GetNetworkIdentitiesForCompute(clusterRef));
            cluster.StoragePoolIdentities.AddRange(GetStoragePoolIdentities(datastoreRefs));
            cluster.ResourcePoolIdentities.AddRange(GetResourcePoolIdentitiesForCompute(clusterRef));

            // Runs after the identity lists are filled and before the cluster is added, so the
            // stored cluster already carries its summed CPU, memory and TPM values.
            AggregateHostPropertiesOntoCluster(cluster, hostRefs);

            Clusters.Add(cluster);
        }

        protected override void ExecuteImpl()
        {

            // FindHostByUuid takes moRef by reference, so it can replace the reference found by
            // inventory path.
            var moRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);

            // If the endpoint points straight to a host as opposed to a cluster
            // then we can't find a MoRef by inventory path. 
            this.FindHostByUuid(ref moRef);

            // No need to continue if we didn't locate the cluster.
            if (moRef.type != ManagedObjectType.ClusterComputeResource.ToTypeString())
            {
                return;
            }

            // The traversal starts at the cluster reference, and each returned object becomes one
            // Cluster; Wait blocks until every callback has run.
            VSphereServer.PropertyFetcher.GetPropertiesAsync(
                    new[] { Evteto.VSphereInterface.PropertyFetcher.TraverseRootToComputeResources(moRef)},
                    new[] { Evteto.VSphereInterface.PropertyFetcher.Properties( 
                            Evteto.VSphereInterface.ManagedObjectProperty.ClusterComputeResource.Name,
                            Evteto.VSphereInterface.ManagedObjectProperty.ClusterComputeResource.Configuration,
                            Evteto.VSphereInterface.ManagedObjectProperty.ClusterComputeResource.Host,
                            Evteto.VSphereInterface.ManagedObjectProperty.ClusterComputeResource.DataStore)
                    },
                    (objectContent) =>
                    {
                         CreateCluster(objectContent.obj,
                                      objectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val));
                    }).Wait();
        }
    }
}
