/*
 * Builds Storage DRS placement requests for a VM's disks and applies the recommendations through
 * the vSphere API. GetPodSelctionSpec groups disks by datastore cluster into per-pod entries.
 * MakePlacement tags those pods with an option when a resource lease is set, asks for datastore
 * recommendations and applies them, returning either the apply task or an error string.
 * ConfigureStorageSDRS and GetManagedObjectReferenceProperty poll a task's info property through
 * the property collector fetched once in the constructor, and ExecuteWithRetry retries calls whose
 * string result reports no disk space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereSdrsHelper
    {
        private readonly VSphereVirtualMachine _vm;
        private readonly VSphereServer _server;
        private readonly ServiceContent _serviceContent;
        private bool _bPlaceDisksOnClusters;
        private readonly List<VmPodConfigForPlacement> _podPlacements = new List<VmPodConfigForPlacement>();

        /// <summary>
        /// Cluster storage counts as requested when the VM names a datastore cluster, or otherwise
        /// when any disk has a placement other than None.
        /// </summary>
        public static bool IsClusterStorageRequested(VSphereVirtualMachine vm)
        {
            return string.IsNullOrWhiteSpace(vm.DatastoreClusterExternalReferenceId)
                       ? vm.Disks.Any(d => d.ClusterPlacement != VSphereDisk.ClusterPlacementType.None)
                       : true;
        }

        public VSphereSdrsHelper(VSphereVirtualMachine vm, VSphereServer server)
        {
            if (vm == null) throw new ArgumentNullException("vm");
            if (server == null) throw new ArgumentNullException("server");

            _vm = vm;
            _server = server;
            // The service content is fetched once, blocking, and its property collector is reused
            // by every property lookup.
            _serviceContent = _server.GetServiceInstanceContentAsync().GetAwaiter().GetResult();
        }

        public string Error { get; private set; }

        public StorageDrsPodSelectionSpec GetPodSelctionSpec()
        {
            return GetPodSelctionSpec(_vm.Disks.ToList());
        }

        public StorageDrsPodSelectionSpec GetPodSelctionSpec(List<VSphereDisk> disks)
        {
            _bPlaceDisksOnClusters = disks.Any(d => d.ClusterPlacement != VSphereDisk.ClusterPlacementType.None);

            if (_bPlaceDisksOnClusters)
            {
                // Groups disks by DatastoreClusterId; a disk with a null locator still creates its
                // group but adds no locator. For example, disks d1 and d2 both in cluster X, with
                // d2 set to SpecificMember, yield one entry for X holding both locators and a VM
                // config with SDRS disabled.
                var datastoreClusterConfigs = new Dictionary<string, VSphereDatastoreClusterConfig>();
                VSphereDatastoreClusterConfig config;
                foreach (var disk in disks)
                {
                    if (disk.ClusterPlacement != VSphereDisk.ClusterPlacementType.None)
                    {
                        if (!datastoreClusterConfigs.TryGetValue(disk.DatastoreClusterId, out config))
                        {
                            config = new VSphereDatastoreClusterConfig();
                            datastoreClusterConfigs[disk.DatastoreClusterId] = config;
                        }

                        if (disk.SdrsDiskLocator != null)
                            config.DiskLocators.Add(disk.SdrsDiskLocator);

                        if (disk.ClusterPlacement == VSphereDisk.ClusterPlacementType.SpecificMember)
                            config.FreezeVm = true;
                    }
                }

                // Entries are appended to the instance list _podPlacements, so a second call on
                // the same helper also returns the entries from earlier calls.
                foreach (var datastoreClusterConfig in datastoreClusterConfigs)
                {
                    _podPlacements.Add(new VmPodConfigForPlacement
                    {
                        storagePod = new ManagedObjectReference { type = "StoragePod", Value = datastoreClusterConfig.Key },
                        disk = datastoreClusterConfig.Value.DiskLocators.ToArray(),
                        vmConfig = datastoreClusterConfig.Value.FreezeVm ? new StorageDrsVmConfigInfo { enabled = false, enabledSpecified = true} : null
                    });
                }
            }

            // The VM-level pod is set only when the VM has a datastore cluster id. On a first call
            // where no disk asks for cluster placement, initialVmConfig is empty.
            return new StorageDrsPodSelectionSpec
            {
                storagePod = string.IsNullOrWhiteSpace(_vm.DatastoreClusterExternalReferenceId)
                                     ? null
                                     : new ManagedObjectReference { type = "StoragePod", Value = _vm.DatastoreClusterExternalReferenceId },
                initialVmConfig = _podPlacements.ToArray()
            };
        }

        public Object MakePlacement(StoragePlacementSpec placementSpec)
        {
            if (placementSpec == null)
                throw new ArgumentNullException("placementSpec");

            // The pod option is written only when a resource lease is requested.
            if (placementSpec.resourceLeaseDurationSec > 0)
            {
                Logs.WriteDebugFormatted("Set StorageDrsOption for [{0}]",_vm.Name);
                SetStorageDrsOption(placementSpec.podSelectionSpec);
            }

            var storageResourceManager = RetryRequestWrapper.Execute(() => _server.GetServiceInstanceContentAsync().GetAwaiter().GetResult().storageResourceManager);
           
            var placementResult = RetryRequestWrapper.Execute(() => _server.VimService.RecommendDatastores(storageResourceManager, placementSpec));
            
            // A non-empty placement error is returned as the string itself instead of a task, so
            // callers must check the type of the result.
            Error = WellaNor.EvteToModel.SDRSRecommendationHelper.GetPlacementError(placementResult, _vm.Name, placementSpec.type);
            if (!string.IsNullOrWhiteSpace(Error))
            {   
                return Error;
            }

            var recommendationKeys = WellaNor.EvteToModel.SDRSRecommendationHelper.GetRecommendations(placementResult); ;

            // Applies every recommendation key returned and gives back the task reference for the
            // caller to wait on.
            return RetryRequestWrapper.Execute(() => _server.VimService.ApplyStorageDrsRecommendation_Task(storageResourceManager, recommendationKeys));
        }

        public void SetStorageDrsOption(StorageDrsPodSelectionSpec placeSpec)
        {
            // The HashSet drops duplicates, so each pod is configured once even when it appears
            // both per disk and as the VM-level pod.
            HashSet<string> podValues = new HashSet<string>();
            
            foreach (var podConfig in placeSpec.initialVmConfig)
            {
                if (podConfig.storagePod != null && !string.IsNullOrEmpty(podConfig.storagePod.Value))
                {
                    podValues.Add(podConfig.storagePod.Value);
                    Logs.WriteDebugFormatted("storagePod value [{0}]", podConfig.storagePod.Value);
                }
            }

            if (placeSpec.storagePod != null && !string.IsNullOrEmpty(placeSpec.storagePod.Value))
            {
                podValues.Add(placeSpec.storagePod.Value);
                Logs.WriteDebugFormatted("placement storagePod value [{0}]", placeSpec.storagePod.Value);
            }

            //Create SDRS cluster config
            var storageDrsConfigSpec = new StorageDrsConfigSpec()
            {
                podConfigSpec = new StorageDrsPodConfigSpec()
                {
                    option = new List<StorageDrsOptionSpec>
                        {
                            new StorageDrsOptionSpec
                                {
                                    option = new OptionValue { key = "VraInitPlacement", value = "1" },
                                    operation = ArrayUpdateOperation.add

                                }
                        }.ToArray()
                }
            };

            //Apply to each storage
            foreach (var pod in podValues)
            {
                var podRef = new ManagedObjectReference
                {
                    type = "StoragePod",
                    Value = pod
                };
                // A failed configuration is only logged as a warning; the loop goes on and nothing
                // is thrown for it.
                var result = ConfigureStorageSDRS(podRef, storageDrsConfigSpec);

                if (!result)
                {
                    Logs.WriteWarningFormatted("VraInitPlacement setting on storage cluster " + pod + " failed.");
                }
                else
                {
                    Logs.WriteInfoFormatted("VraInitPlacement setting on storage cluster " + pod + " complete.");
                }
            }
        }

        public bool ConfigureStorageSDRS(ManagedObjectReference podRef, StorageDrsConfigSpec spec)
        {
            var storageManagerRef = RetryRequestWrapper.Execute(() => _server.GetServiceInstanceContentAsync().GetAwaiter().GetResult().storageResourceManager);
            var task = _server.VimService.ConfigureStorageDrsForPod_Task(storageManagerRef, podRef, spec, true);               
            var taskInfo = GetManagedObjectReferenceProperty<TaskInfo>(task, "info");
            // Polls once a second, with no time limit, until the task leaves the running and
            // queued states. The result is true only for success, so an error state gives false.
            while (taskInfo.state == TaskInfoState.running || taskInfo.state == TaskInfoState.queued)
            {
                Thread.Sleep(1000); //sleep for a second to check task status;    
                taskInfo = GetManagedObjectReferenceProperty<TaskInfo>(task, "info");
            }
            return taskInfo.state == TaskInfoState.success ? true : false;
        }

        public TResult GetManagedObjectReferenceProperty<TResult>(ManagedObjectReference managedObjectRef, string propertyName)
        {
            string[] properties = { propertyName };
            var objectSpec = new ObjectSpec
            {
                obj = managedObjectRef,
                skip = false,
                skipSpecified = false,
                selectSet = null
            };
            // With one requested property, all is false and only that path is retrieved; the type
            // filter is the referenced object's own type.
            var propertySpec = new PropertySpec
            {
                all = properties == null || !properties.Any(),
                pathSet = properties,
                type = managedObjectRef.type,
                allSpecified = true
            };
            var filterSpec = new PropertyFilterSpec[]{
                new PropertyFilterSpec
                {
                    objectSet = new [] { objectSpec },
                    propSet = new [] { propertySpec }
                }
            };
            var objectsContent = _server.VimService.RetrieveProperties(_serviceContent.propertyCollector, filterSpec);
            var firstContent = objectsContent.FirstOrDefault();
            if (firstContent != null && firstContent.propSet != null)
            {
                // Returns the first value whose name matches, cast to TResult; the cast throws
                // InvalidCastException on a type mismatch. No content, or no matching property,
                // gives default(TResult).
                var property = firstContent.propSet.Where(p => p.name == propertyName).FirstOrDefault();
                if (property != null)
                    return (TResult)property.val;
            }
            return default(TResult);
        }

        /// <summary>
        /// Calls the function up to ProvisioningSDRSFailureRetryCount times. A string result
        /// containing "[NoDiskSpace]" after its first character logs a warning and sleeps for
        /// ProvisioningSDRSFailureRetryTimeInterval; on the last attempt it instead logs and throws
        /// ApplicationException. Any other result, including null, is returned at once. Example
        /// with a count of 3: attempts one and two sleep, and attempt three throws.
        /// </summary>
        public static T ExecuteWithRetry<T>(Func<T> function)
        {
            for (int retryCount = 0; retryCount < CommonSettings.Core.ProvisioningSDRSFailureRetryCount; retryCount++)
            {
                var result = function.Invoke();
                if (result != null && (result.GetType() == typeof(string)
                    && result.ToString().IndexOf("[NoDiskSpace]") > 0))
                {
                    if (retryCount == (CommonSettings.Core.ProvisioningSDRSFailureRetryCount - 1))
                    {
                        Logs.WriteErrorFormatted("Failed to perform the requested operation due to the error: {0}", result.ToString());
                        throw new ApplicationException(String.Format("Failed to perform the requested operation due to the error: {0}", result.ToString()));
                    }
                    Logs.WriteWarningFormatted("Retry {0}:  {1} after sleep for {2}, Result Message: {3}", retryCount + 1, function.Method.Name, CommonSettings.Core.ProvisioningSDRSFailureRetryTimeInterval, result.ToString());
                    Thread.Sleep(CommonSettings.Core.ProvisioningSDRSFailureRetryTimeInterval);
                }
                else
                {
                    return result;
                }
            }

            // Reached only when the retry count is zero or less, so the function is never called.
            throw new InvalidProgramException("Invalid execution path during ExecuteWithRetry");
        }
    }
}
