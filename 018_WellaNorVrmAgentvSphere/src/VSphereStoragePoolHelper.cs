/*
 * Maps member datastores of SDRS-enabled datastore clusters to their cluster and reads per-VM
 * Storage DRS settings from a cluster's VmDrsInfo. IsSdrsEnabled caches the clusters found
 * disabled for the current VM and clears that cache when a different VM is passed.
 * SetSdrsAutomationSettings writes the effective enabled flag and behavior onto the VM.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.EvteToModel;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    using System;

    public class VSphereStoragePoolHelper
    {
        private Dictionary<string, DatastoreCluster> _sdrsDatastoresToClusters;
        private VSphereVirtualMachine _vm;
        private readonly List<DatastoreCluster> _disabledClustersForVm = new List<DatastoreCluster>();

        public VSphereStoragePoolHelper(IEnumerable<StoragePool> storagePools)
        {
            // Each child key of an SDRS-enabled cluster pool maps to its parent cluster;
            // ToDictionary throws if two children share a key.
            _sdrsDatastoresToClusters = storagePools.Where(s => s.StoragePoolType == StoragePoolType.Cluster && s.IsSdrsEnabled)
                                                    .SelectMany(s => s.Children).ToDictionary(ch => ch.Key, ch => (DatastoreCluster)ch.Value.Parent);
        }

        private VSphereVirtualMachine Machine
        {
            set
            {
                // Switching to another VM clears the cached disabled clusters, since they were
                // found for the previous VM.
                if (_vm != value)
                {
                    _vm = value;
                    _disabledClustersForVm.Clear();
                }
            }
        }

        public DatastoreCluster GetSdrsCluster(string memberStoragePath)
        {
            DatastoreCluster cluster = null;
            _sdrsDatastoresToClusters.TryGetValue(memberStoragePath, out cluster);
            return cluster;
        }

        public bool IsSdrsEnabled(VSphereVirtualMachine vm, DatastoreCluster datastoreCluster)
        {
            Machine = vm;
            var isDrsEnabled = true;
            if (_disabledClustersForVm.Contains(datastoreCluster))
            {
                isDrsEnabled = false;
            }
            else
            {
                StorageDrsVmConfigInfo vmSettings = null;
                // A cluster counts as disabled only when the VM has an entry there that explicitly
                // sets enabled to false; a missing entry leaves it enabled.
                if (datastoreCluster.VmDrsInfo.TryGetValue(vm.ExternalReferenceId, out vmSettings) && vmSettings.enabledSpecified && !vmSettings.enabled)
                {
                    _disabledClustersForVm.Add(datastoreCluster);
                    isDrsEnabled = false;
                }
            }
            return isDrsEnabled;
        }

        public void SetSdrsAutomationSettings(VSphereVirtualMachine vm, DatastoreCluster datastoreCluster)
        {
            StorageDrsVmConfigInfo vmSettings = null;
            datastoreCluster.VmDrsInfo.TryGetValue(vm.ExternalReferenceId, out vmSettings);

            var vmSdrsEnabled = false;
            var vmSdrsBehavior = string.Empty;

            // A VM-specific setting wins; otherwise the cluster's own SDRS flag and default
            // behavior apply. The behavior stays empty whenever SDRS is off.
            if (vmSettings != null && vmSettings.enabledSpecified)
            {
                vmSdrsEnabled = vmSettings.enabled;
                if (vmSdrsEnabled)
                    vmSdrsBehavior = vmSettings.behavior;
            }
            else
            {
                Repository.Tracking.Logs.WriteDebugFormatted("Machine {0}: StorageDrsVmConfigInfo is unavailable or not set. The default automation level of the storage cluster will be set", vm.Name);
                vmSdrsEnabled = datastoreCluster.IsSdrsEnabled;
                if (vmSdrsEnabled)
                    vmSdrsBehavior = datastoreCluster.DefaultVmBehavior;
            }

            vm.DatastoreClusterAutomationLevel = vmSdrsEnabled;
            vm.DatastoreClusterAutomationBehavior = vmSdrsBehavior;
        }
    }
}
