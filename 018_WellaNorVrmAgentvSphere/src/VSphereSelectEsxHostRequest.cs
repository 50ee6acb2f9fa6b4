/*
 * Picks the ESX host for a virtual machine request, finds the resource pool and datastore, and
 * starts datastore file searches. For a cluster, GetBestHostForVirtualMachineTask returns null
 * when DRS is allowed and enabled and no force host is set. Otherwise it ranks the connected hosts
 * through GetSortedBestEsxHostList, which sorts them and puts a matched force host first.
 * SelectBestHostInCluster then takes the first host that is not entering or in maintenance and has
 * enough free memory. A standalone compute resource uses its first host, which under EXACT_MATCH
 * must be the force host. GetResourcePoolMoRef resolves a pool by unique id and then by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.vSphere;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal abstract class VSphereSelectEsxHostRequest<TRequestData> : VSphereTaskRequest<TRequestData> where TRequestData : ActionRequestData<VSphereVirtualMachine>
    {
        private const string CONNECTED = "connected";

        #region ctor

        public VSphereSelectEsxHostRequest(TRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        #endregion ctor

        /// <summary>
        /// Free memory is total memory in MB minus the quick-stats usage in MB, e.g. 17179869184
        /// bytes is 16384 MB, minus 4096 used gives 12288. The casts require the property values to
        /// be a long and an int; a failed cast is caught by the caller, which then skips the host.
        /// </summary>
        private int GetHostMemoryFreeMB(Dictionary<string, object> hostProperties)
        {
            var hardwareMemorySize = (long)hostProperties["hardware.memorySize"];
            var quickStatsMemoryUsage = (int)hostProperties["summary.quickStats.overallMemoryUsage"];

            // Hosts reporting less than 1 MB of memory count as having none free.
            const long MB = 1048576;
            if(hardwareMemorySize < MB)
            {
                return 0;
            }
            return (int)(hardwareMemorySize / MB) - quickStatsMemoryUsage;
        }

        private bool GetMaintenanceModeStatus(ManagedObjectReference hostSystem)
        {
            // Returns true when the host is already in maintenance, or when a recent
            // enterMaintenanceMode task is still queued or running, so hosts about to go into
            // maintenance are also avoided.
            var inMaintMode = GetManagedObjectReferenceProperty<bool>(hostSystem, "runtime.inMaintenanceMode");
            if (inMaintMode)
            {
                //we're done
                return true;
            }

            // if the host is not in maintenance mode, look at the recent tasks for more info
            var recentTasks = GetManagedObjectReferenceProperty<ManagedObjectReference[]>(hostSystem, "recentTask");
            if (recentTasks == null || recentTasks.Length == 0) // no recent tasks
            {
                return false;
            }
            
            var inMaintenanceMode = false;
            foreach (var recentTask in recentTasks)
            {          
                var taskInfo = GetManagedObjectReferenceProperty<TaskInfo>(recentTask, "info");

                // found an enter maintenance mode task
                if(taskInfo.descriptionId.Equals("HostSystem.enterMaintenanceMode", StringComparison.OrdinalIgnoreCase))
                {
                    // queued or running counts as entering maintenance mode
                    switch (taskInfo.state)
                    {
                        // Queued and running leave the switch and mark the host; every other
                        // state, such as a finished or failed task, moves on to the next task.
                        case TaskInfoState.queued:
                        case TaskInfoState.running:
                            break;
                        default:
                            continue;
                    }
                    inMaintenanceMode = true;
                }
            }
            return inMaintenanceMode;
        }
        #region Cluster Assist

        /// <summary>
        /// Hosts that are disconnected, or whose properties cannot be read, are logged and left
        /// out. With a force host, the matched host is held aside. Other hosts are dropped under
        /// EXACT_MATCH and otherwise kept for ranking.
        /// </summary>
        private List<BestEsxHost> GetSortedBestEsxHostList(ManagedObjectReference[] hostSystems)
        {
            var hosts = new List<BestEsxHost>();
            BestEsxHost forceManagedObjectReferenceHost = null;
            foreach (var hostSystem in hostSystems)
            {
                try
                {
                    // All five properties are read in one request, and the first result set is
                    // used.
                    var properties = GetManagedObjectReferencePropertyCollection(hostSystem,
                                                                               "runtime.connectionState", "overallStatus",
                                                                               "hardware.memorySize",
                                                                               "summary.quickStats.overallMemoryUsage", "name").GetFirstItem();
                    var nameObj = properties.ContainsKey("name") ? properties["name"] : "<unknown>";
                    var name = (string)nameObj;

                    if ((HostSystemConnectionState)properties["runtime.connectionState"] != HostSystemConnectionState.connected)
                    {
                        Logs.WriteInfo(string.Format(Resource.HostDisconnectedTemplate, name, hostSystem.Value));
                        continue;
                    }

                    var overallStatus = (ManagedEntityStatus)properties["overallStatus"];
                    var hostMemoryFree = GetHostMemoryFreeMB(properties);
                    var inMaintenanceMode = GetMaintenanceModeStatus(hostSystem);

                    //Force Host: keep the matched one aside, skip unmatched hosts on exact match or put them in the list
                    if (isForceHost())
                    {
                        // Names match case-insensitively; if several hosts match, the last one
                        // read replaces the earlier ones.
                        if (name.Equals(RequestData.Machine.ForceHost, StringComparison.InvariantCultureIgnoreCase))
                        {
                            Logs.WriteInfo(string.Format("Force host, matched host: {0}", name));
                            forceManagedObjectReferenceHost = new BestEsxHost(overallStatus, inMaintenanceMode, hostMemoryFree, hostSystem);
                        }
                        else
                        {
                            if (isHostSelectionExactMatch())
                            {
                                Logs.WriteInfo(string.Format("Force host, skip unmatched host: {0}", name));
                                continue;
                            }
                            Logs.WriteInfo(string.Format("Force host, add unmatched host: {0} to end", name));
                            hosts.Add(new BestEsxHost(overallStatus, inMaintenanceMode, hostMemoryFree, hostSystem));
                        }
                    }
                    else
                    {
                        hosts.Add(new BestEsxHost(overallStatus, inMaintenanceMode, hostMemoryFree, hostSystem));
                    }
                }
                catch (Exception e)
                {
                    var message = string.Format(Resource.CannotCollectHostTemplate, hostSystem.Value);
                    Logs.WriteException(message, e);
                }
            }
            // Ordering comes from BestEsxHost's own comparison.
            hosts.Sort();

            //if we found the force host, put it at beginning
            if (isForceHost() && forceManagedObjectReferenceHost != null)
            {
                // Inserted after sorting so the forced host stays first whatever its ranking. It
                // still has to pass the maintenance and memory checks when the best host is
                // chosen.
                hosts.Insert(0, forceManagedObjectReferenceHost);
                // Logs the list size after the insert.
                Logs.WriteInfo(string.Format("Force host, put matched host at beginning: {0}", hosts.Count));
            }
            return hosts;
        }

        protected ManagedObjectReference SelectBestHostInCluster(ManagedObjectReference clusterMoRef)
        {
            var hostSystems = GetManagedObjectReferenceProperty<ManagedObjectReference[]>(clusterMoRef, "host");
            return SelectBestHostInCluster(hostSystems);
        }

        protected ManagedObjectReference SelectBestHostInCluster(ManagedObjectReference[] hostSystems)
        {
            Logs.WriteInfo(string.Format("There are {0} hosts in the cluster.", hostSystems.Length));
            var sortedHosts = GetSortedBestEsxHostList(hostSystems);
            // An empty list means no connected, readable host was left after filtering.
            if (sortedHosts.Count == 0)
            {
                throw new ArgumentNullException(Resource.ErrorNoHostFound);
            }
            // The request's memory is turned into whole MB by integer division, e.g. 4294967296
            // bytes gives 4096.
            var virtualMachineMemoryMB = (int)(RequestData.Machine.MemoryInBytes / (1024 * 1024));
            // List order decides: the first host, in sorted order, that is not in or entering
            // maintenance and has at least the requested MB free is chosen.
            var bestHost = sortedHosts.FirstOrDefault(x => !x.InMaintenanceMode && x.MemoryFreeSizeMB >= virtualMachineMemoryMB);
            if (bestHost == null)
            {
                throw new ArgumentNullException(Resource.ErrorNoHostAvailable);
            }
            var bestEsxHostname = GetManagedObjectReferenceProperty<string>(bestHost.ManagedObjectReference, "name");
            Logs.WriteInfo(string.Format("Select host: {0}", !string.IsNullOrEmpty(bestEsxHostname) ? bestEsxHostname : "<unknown>"));
            return bestHost.ManagedObjectReference;
        }
        #endregion Cluster Assist

        protected bool IsCluster(ManagedObjectReference moRef)
        {
            return moRef.type == "ClusterComputeResource";
        }

        protected bool IsDRSEnabledInCluster(ManagedObjectReference computeResourceMoRef)
        {
            var configurationEx=GetManagedObjectReferenceProperty<ClusterConfigInfoEx>(computeResourceMoRef, "configurationEx");
            // Reads the cluster's extended configuration and reports whether its DRS setting is
            // enabled.
            return configurationEx.drsConfig.enabled;
        }

        /// <summary>
        /// allowDrs set to false forces an explicit host even in a DRS cluster.
        /// </summary>
        protected ManagedObjectReference GetBestHostForVirtualMachineTask(ManagedObjectReference computeResourceMoRef, bool allowDrs=true)
        {
            Logs.WriteInfo(string.Format("Force host: {0}", RequestData.Machine.ForceHost));
            Logs.WriteInfo(string.Format("Host Selection Policy: {0}", RequestData.Machine.HostSelectionPolicy));

            //get the host to use for this machine
            if (IsCluster(computeResourceMoRef))
            {
                
                // Returning null leaves placement to the cluster's DRS; a force host always
                // disables this so the named host can be honoured.
                if (allowDrs && IsDRSEnabledInCluster(computeResourceMoRef) && !isForceHost())
                {
                    return null;
                }
                return SelectBestHostInCluster(computeResourceMoRef);
            }
			
			// a compute resource has only 1 host
			var hostMoRef = GetManagedObjectReferenceProperty<ManagedObjectReference[]>(computeResourceMoRef, "host")[0];
			// Under EXACT_MATCH the only host must carry the forced name, compared
			// case-insensitively; otherwise that host is used whatever the force host says.
			if (isForceHost() && isHostSelectionExactMatch())
			{
				var managedObjectReferenceHostName = GetManagedObjectReferenceProperty<string>(hostMoRef, "name");
				Logs.WriteInfo(string.Format("Only one host and force host with EXACT_MATCH, Force Host: {0}, Found Host: {1}", RequestData.Machine.ForceHost, managedObjectReferenceHostName));
				if (!RequestData.Machine.ForceHost.Equals(managedObjectReferenceHostName, StringComparison.InvariantCultureIgnoreCase))
				{
					throw new ArgumentNullException(Resource.ErrorNoHostFound);
				}
            }
			return hostMoRef;
        }

        private bool isForceHost()
        {
            return !string.IsNullOrEmpty(RequestData.Machine.ForceHost);
        }

        private bool isHostSelectionExactMatch()
        {
            return VSphereHostSelectionPolicy.EXACT_MATCH.Equals(RequestData.Machine.HostSelectionPolicy);
        }

        private ManagedObjectReference GetDefaultResourcePool(ManagedObjectReference computeResourceMoRef)
        {
            return GetManagedObjectReferenceProperty<ManagedObjectReference>(computeResourceMoRef, "resourcePool");
        }

        protected ManagedObjectReference GetResourcePoolMoRef(ManagedObjectReference computeResourceMoRef)
        {
            ManagedObjectReference resourcePoolMoRef = null;
            // The name "Resources" selects the compute resource's root pool directly, with no
            // traversal.
            if (RequestData.Machine.ResourcePoolName == "Resources")
            {
                resourcePoolMoRef = GetDefaultResourcePool(computeResourceMoRef);
            }
            else
            {
                // Collects the nested resource pools under the compute resource, each as a
                // property set with its object reference and name.
                var traverser = CreateTraverser(computeResourceMoRef);
                var matchingResourcePools = traverser.Traverse(new TraversalPathResourcePoolsInResourcePools(), TraversalPattern.CreateResourcePoolViaResourcePoolsTraversalPattern());
                foreach (var resourcePool in matchingResourcePools)
                {
                    var resourcePoolManagedObjectReference = (ManagedObjectReference)resourcePool["__object__"];
                    // The unique id is tried first, so renamed pools are still found.
                    if (resourcePoolManagedObjectReference.Value == RequestData.Machine.ResourcePoolUniqueId)
                    {
                        resourcePoolMoRef = resourcePoolManagedObjectReference;
                        break;
                    }
                }
                // Only if no id matches is the pool found by name; with duplicate names the first
                // one found wins.
                if (resourcePoolMoRef == null)
                {
                    // Then try again by the resource pool name.
                    foreach (var resourcePool in matchingResourcePools)
                    {
                        var resourcePoolName = (string)resourcePool["name"];
                        if (resourcePoolName == RequestData.Machine.ResourcePoolName)
                        {
                            resourcePoolMoRef = (ManagedObjectReference)resourcePool["__object__"];
                            break;
                        }
                    }
                }
            }

            // Both lookups failing raises an error naming the requested pool.
            if (resourcePoolMoRef == null)
            {
                var messageTemplate = Resource.CannotFindResourcePoolTemplate;
                var message = string.Format(messageTemplate, RequestData.Machine.ResourcePoolName);
                throw new ArgumentException(message);
            }

            return resourcePoolMoRef;
        }

        /// <summary>
        /// Returns the search task reference, not the results; the search starts at the root of the
        /// default datastore, written as "[name]", and covers its subfolders.
        /// </summary>
        protected ManagedObjectReference GlobFilesOnDataStore(string globPattern)
        {
            var evtetoFormattedDataStoreName = string.Format("[{0}]", RequestData.Machine.DefaultDataStoreName);
            var dataStoreMoRef = GetDataStoreMoRefByName();
            var dataStoreBrowserMoRef = GetManagedObjectReferenceProperty<ManagedObjectReference>(dataStoreMoRef, "browser");

            return RetryRequestWrapper.Execute(() => VimService.SearchDatastoreSubFolders_Task(dataStoreBrowserMoRef, evtetoFormattedDataStoreName, GetBrowserSearchSpec(globPattern)));
        }

        private ManagedObjectReference GetDataStoreMoRefByName()
        {
            // The datastores come from the object at the machine's parent inventory path. Names
            // are compared exactly, case-sensitively, against summary.name, and the first match is
            // returned.
            var managedObjectReference = FindMoRefByInventoryPath(RequestData.Machine.ParentIdentity);
            var dataStoreMoRefs = GetManagedObjectReferenceProperty<ManagedObjectReference[]>(managedObjectReference, "datastore");
            foreach (var dataStoreMoRef in dataStoreMoRefs)
            {
                var name = GetManagedObjectReferenceProperty<string>(dataStoreMoRef, "summary.name");
                if (RequestData.Machine.DefaultDataStoreName == name)
                {
                    return dataStoreMoRef;
                }
            }
            var messageTemplate = Resource.InvalidaDataStoreTemplate;
            var message = string.Format(messageTemplate, RequestData.Machine.DefaultDataStoreName);
            throw new ArgumentException(message);
        }

        /// <summary>
        /// One pattern, matched case-insensitively.
        /// </summary>
        private HostDatastoreBrowserSearchSpec GetBrowserSearchSpec(string globPattern)
        {
            return new HostDatastoreBrowserSearchSpec
                {
                    matchPattern = new[] { globPattern },
                    searchCaseInsensitive = true,
                    searchCaseInsensitiveSpecified = true
                };
        }
    }
}
