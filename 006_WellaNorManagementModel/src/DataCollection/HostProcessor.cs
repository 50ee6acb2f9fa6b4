using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WellaNor.ManagementModel.DataCollection
{
    /// <summary>
    /// Holds dynamically generated code that is used for processing host data during data collection
    /// </summary>
    public static class HostProcessor
    {
        /// <summary>
        /// Adds a new host to the data store, or updates a host if found in the data store
        /// </summary>
        /// <param name="dataContext">The data context to the ManagementModel database</param>
        /// <param name="endpoint">The endpoint associated with the host (Vi3Endpoint or Ec2Endpoint)</param>
        /// <param name="collectedHost">The host information collected on the endpoint</param>
        /// <param name="existingHosts">Data store hosts for the endpoint</param>
        public static void AddOrUpdateHost(ManagementModelEntities dataContext, ManagementEndpoint endpoint, Host collectedHost, List<Host> existingHosts)
        {
            // Matching is by unique ID first; the host-name fallback lets a host whose unique ID
            // changed be updated in place rather than added a second time.
            Host host = existingHosts.Where(h => h.HostUniqueID == collectedHost.HostUniqueID).FirstOrDefault();
            if (host == null)
                host = existingHosts.Where(h => h.HostName == collectedHost.HostName).FirstOrDefault();

            if (host == null)
            {
                collectedHost.RecCreationTime = DateTime.UtcNow;
                // The host must be tracked by the context before SetLink, which requires both ends
                // to be tracked.
                dataContext.AddToHosts(collectedHost);              
                
                // The navigation property and SetLink are both set so the object graph and the
                // pending link agree.
                collectedHost.ManagementEndpoint = endpoint;
                dataContext.SetLink(collectedHost, h => h.ManagementEndpoint, endpoint);

                // A new host's adapters are all new, so an empty existing list makes each one an
                // add.
                if (collectedHost.HostNics != null)
                {
                    foreach (HostNic collectedNic in collectedHost.HostNics)
                        AddOrUpdateNetwork(dataContext, collectedNic, new List<HostNic>());
                }
            }
            else
            {
                // RecCreationTime is left as stored, while the update timestamp and state come
                // from the collected host.
                UpdateHostProperties(host, collectedHost);

                dataContext.UpdateObject(host);
            }
          
            // For a new host this is called with null, so the cluster link is set on the collected
            // host itself.
            AddOrUpdateClusterHost(dataContext, host, collectedHost);

        }

        /// <summary>
        /// Adds a new network to the data store, or updates a network if found in the data store, and associates it with a host
        /// </summary>
        /// <param name="dataContext">The data context to the ManagementModel database</param>
        /// <param name="collectedNetwork">The network information collected on an endpoint</param>
        /// <param name="existingNetworks">The networks in the data store associated with the collected network's host</param>
        public static void AddOrUpdateNetwork(ManagementModelEntities dataContext, HostNic collectedNetwork, List<HostNic> existingNetworks)
        {
            // Only the unique ID is compared, so with an empty existing list every collected
            // adapter is added as new.
            HostNic network = existingNetworks.Where(n => n.HostNicUniqueID == collectedNetwork.HostNicUniqueID).FirstOrDefault();
            if (network == null)
            {
                dataContext.AddToHostNics(collectedNetwork);


                // Adapters without a host reference are added unlinked.
                if (collectedNetwork.Host != null)
                    dataContext.SetLink(collectedNetwork, n => n.Host, collectedNetwork.Host);
            }
            else
            {
                // Only names are refreshed on an existing adapter; its host link is left
                // unchanged.
                network.HostNicName = collectedNetwork.HostNicName;
                network.NetworkName = collectedNetwork.NetworkName;

                dataContext.UpdateObject(network);
            }
        }

        /// <summary>
        /// Re-queries a host from the data store, fully loading associated entities
        /// </summary>
        /// <param name="dataContext">The data context to the ManagementModel database</param>
        /// <param name="host">The host to reload</param>
        /// <returns>The host re-queried from the data store</returns>
        public static Host ReloadHost(ManagementModelEntities dataContext, Host host)
        {
            // The expanded paths load adapters, storage links and their storage in one query;
            // First throws if no stored host has this unique ID.
            return (from h in dataContext.Hosts.Expand(h => h.HostNics).Expand(h => h.HostToStorages).Expand(h => h.HostToStorages.First().Storage)
                    where h.HostUniqueID == host.HostUniqueID
                    select h).First();
        }

        /// <summary>
        /// Checks for hosts in the data store that are not in the collected inventory
        /// </summary>
        /// <param name="dataContext">The data context to the ManagementModel database</param>
        /// <param name="collectedHosts">The collected host inventory</param>
        /// <param name="existingHosts">The available hosts in the data store</param>
        public static void CheckMissingHosts(ManagementModelEntities dataContext, Collection<Host> collectedHosts, List<Host> existingHosts)
        {
            foreach (Host existingHost in existingHosts)
            {
                // A stored host absent from the collection by unique ID is marked unavailable; it
                // is never removed, and its timestamp is refreshed each time it is missing.
                if (collectedHosts.Where(h => h.HostUniqueID == existingHost.HostUniqueID).Count() == 0)
                {
                    // Stored as a byte because the state column holds the enum value.
                    existingHost.HostStateID = (byte)HostState.Unavailable;

                    //Update the updated time for the host
                    existingHost.RecUpdateTime = DateTime.UtcNow;

                    dataContext.UpdateObject(existingHost);
                }
            }

        }

        /// <summary>
        /// Updates the properties of an existing host
        /// </summary>
        /// <param name="existingHost">The existing host to update</param>
        /// <param name="collectedHost">The host with updated properties</param>
        private static void UpdateHostProperties(Host existingHost, Host collectedHost)
        {
            // The unique ID is copied too, because the match may have been made by host name.
            existingHost.HostUniqueID = collectedHost.HostUniqueID;
            existingHost.HostDNSName = collectedHost.HostDNSName;
            existingHost.HostName = collectedHost.HostName;
            existingHost.HostManufacturer = collectedHost.HostManufacturer;
            existingHost.HostModel = collectedHost.HostModel;
            existingHost.HostOSType = collectedHost.HostOSType;
            existingHost.HostProcessors = collectedHost.HostProcessors;
            existingHost.HostProcessorSpeed = collectedHost.HostProcessorSpeed;
            existingHost.HostProcessorType = collectedHost.HostProcessorType;
            existingHost.HostTotalMemoryMB = collectedHost.HostTotalMemoryMB;
            existingHost.HostTotalStorageGB = collectedHost.HostTotalStorageGB;
            existingHost.HostUsedMemoryMB = collectedHost.HostUsedMemoryMB;
            existingHost.HostUsedStorageGB = collectedHost.HostUsedStorageGB;
            existingHost.IsCluster = collectedHost.IsCluster;
            existingHost.AllocationType = collectedHost.AllocationType;

            //Update the updated time for the host
            existingHost.RecUpdateTime = DateTime.UtcNow;

            // set host status
            existingHost.HostStateID = collectedHost.HostStateID;
        }

        /// <summary>
        /// Sets the cluster association if it exists
        /// </summary>
        /// <param name="dataContext">The data context to the ManagementModel database</param>
        /// <param name="existingHost">The host in the data store</param>
        /// <param name="collectedHost">The host collected on an endpoint</param>
        private static void AddOrUpdateClusterHost(ManagementModelEntities dataContext, Host existingHost, Host collectedHost)
        {
            // Picks the stored host when one matched, otherwise the newly added collected host.
            Host host = existingHost != null ? existingHost : collectedHost;

            Host cluster = null;
            if (collectedHost.ClusterHost != null)
            {
                // Queries the data store each time; a cluster not yet saved, or added earlier in
                // this same pass, is not found and the link is skipped.
                cluster = dataContext.Hosts.Where(h => h.HostUniqueID == collectedHost.ClusterHost.HostUniqueID).FirstOrDefault();

                if (cluster != null)
                    dataContext.SetLink(host, c => c.ClusterHost, cluster);
            }
        }
    }
}
