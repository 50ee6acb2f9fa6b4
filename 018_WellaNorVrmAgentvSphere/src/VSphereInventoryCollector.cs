using System;
using System.Collections.Generic;
using System.Linq;

using WellaNor.Generic.Messaging.Model;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Adds datastore cluster (SDRS) details to machines and disks before the standard collection
    /// runs.
    /// </summary>
    public class VSphereInventoryCollector : CollectInventory<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard>
    {
        public VSphereInventoryCollector(ManagementEndpoint managementEndpoint, IHypervisor<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard> hypervisor)
            : base(managementEndpoint, hypervisor)
        {
        }

        protected override void CollectMachines()
        {
            // Preprocess newly discovered machines for Datastore Cluster
            VSphereStoragePoolHelper helper = new VSphereStoragePoolHelper(this.StoragePools);
            // Templates are skipped and keep their plain datastore values.
            foreach (VSphereVirtualMachine machine in (from m in this.Machines where !m.IsTemplate select m))
            {
                //if the VM is not templated check configured datastore for SystemManaged storage
                var sdrsCluster = helper.GetSdrsCluster(machine.VMStoragePath);
                if (sdrsCluster != null)
                {
                    machine.DatastoreClusterName = sdrsCluster.Name;
                    machine.DatastoreClusterExternalReferenceId = sdrsCluster.ExternalReferenceId;
                    helper.SetSdrsAutomationSettings(machine, sdrsCluster);
                }

                //if VM disks have system managed storage change the disk storage to the cluster
                foreach (VSphereDisk disk in machine.Disks)
                {
                    // Only real disks are mapped to a cluster, and other disk types keep their
                    // storage pool.
                    if(disk.Type == DiskType.Disk)
                    {
                       var diskSdrsCluster = helper.GetSdrsCluster(disk.StoragePoolName);
                       // If it is SDRS Recommended
                       if (diskSdrsCluster != null)
                       {
                            disk.DatastoreClusterName = diskSdrsCluster.Name;
                            disk.DatastoreClusterId = diskSdrsCluster.ExternalReferenceId;
                            // Check if SDRS is Enabled then VRM will use Cluster Name
                            if(helper.IsSdrsEnabled(machine, diskSdrsCluster))
                            {
                                // The storage pool becomes the cluster name only when SDRS is
                                // enabled for this machine and cluster; otherwise the disk keeps
                                // its datastore but still carries the cluster details.
                                disk.StoragePoolName = diskSdrsCluster.Name;
                            }
                       }                      
                    }
                  
                }
                

            }
            // Runs last so the base collection sees the cluster changes made above.
            base.CollectMachines();
        }

        protected override CollectedObject XlateMachine(VSphereVirtualMachine machine, string parentName)
        {
            // Create VRM machine and perform standard translations
            CollectedObject collectedMachine = base.XlateMachine(machine, parentName);
            // Disks already built by the base translation are matched by identity below, so
            // properties go on the same objects.
            List<CollectedObject> disks = (from c in collectedMachine.Children where c.Type == CollectedObjectType.VirtualMachineDisk select c).ToList();

            if (!String.IsNullOrWhiteSpace(machine.DatastoreClusterName))
            {
                collectedMachine.AddProperty("VirtualMachine.Storage.Cluster.Name", machine.DatastoreClusterName);
                // Written whenever a cluster name exists, even if the automation level was never
                // set.
                collectedMachine.AddProperty("VirtualMachine.Storage.Cluster.Automation.Enabled", machine.DatastoreClusterAutomationLevel.ToString());
                if (!String.IsNullOrWhiteSpace(machine.DatastoreClusterAutomationBehavior))
                {
                    collectedMachine.AddProperty("VirtualMachine.Storage.Cluster.Automation.Behavior", machine.DatastoreClusterAutomationBehavior);
                }
            }
            if (!String.IsNullOrWhiteSpace(machine.DatastoreClusterExternalReferenceId))
            {
                collectedMachine.AddProperty("VirtualMachine.Storage.Cluster.ExternalReferenceId", machine.DatastoreClusterExternalReferenceId);
            }
            
            // Create disks, converting Disk properties into wrapped key-value pairs
            int ordinal = 0;
            // The ordinal counts every disk in machine order, including unmatched and non-disk
            // entries, so the per-disk property keys follow the position in machine.Disks.
            foreach (VSphereDisk disk in machine.Disks)
            {
                CollectedObject collectedDisk = disks.FirstOrDefault(d => d.ID == disk.Identity);

                if (collectedDisk != null)
                {
                    // Add Cluster Information if Storage pool is part of Datastore Cluster
                    if (!String.IsNullOrWhiteSpace(disk.DatastoreClusterId))
                    {
                        // Add Cluster Id for the disk
                        collectedDisk.AddProperty("DatastoreClusterExternalReferenceId", disk.DatastoreClusterId);
                        // Add Cluster Id Property to the VM
                        collectedMachine.AddProperty(WellaNor.Common.WorkItems.PropertyBagKeys.FormDiskStorageClusterExtrnalReferenceIdKey(ordinal), disk.DatastoreClusterId);
                    }
                    if (!String.IsNullOrWhiteSpace(disk.DatastoreClusterName))
                    {
                        // Add Cluster Name For the disk
                        collectedDisk.AddProperty("DatastoreClusterName", disk.DatastoreClusterName);
                        // Add Cluster Name Property to the VM
                        collectedMachine.AddProperty(WellaNor.Common.WorkItems.PropertyBagKeys.FormDiskStorageClusterNameKey(ordinal), disk.DatastoreClusterName);
                    }
                }
                // Incremented even when no collected disk matched, so later disks keep their
                // positions.
                ordinal++;
            }

            return collectedMachine;
        }
    }
}
