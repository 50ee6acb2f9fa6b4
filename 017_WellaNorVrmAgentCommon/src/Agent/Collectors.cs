/*
 * Turns what an IHypervisor reports about one management endpoint into a DataCollection of
 * CollectedObjects, in three forms: power state, performance counters and full inventory. Each
 * collector is built from the endpoint and the hypervisor, which seed a DataCollection whose
 * status starts as Success and whose name comes from the endpoint. Collect then queries the
 * hypervisor and appends translated objects, and the caller reads DataCollection afterwards. The
 * base class holds the shared machine translation and parent-name lookup, which the inventory
 * collector extends with sizes, disks and network cards. XlateObjectsHelper maps the many
 * hypervisor state names onto a small fixed set.
 */
using System;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Reads one management endpoint through the hypervisor provider into a data collection.
    /// </summary>
    public abstract class Collector<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        /// <summary>
        /// These are binary units: a megabyte here is 1,048,576 bytes and a gigabyte is
        /// 1,073,741,824 bytes. The 1024L literal makes the products long, so they cannot overflow
        /// int.
        /// </summary>
        private const long BytesInMegaByte = 1024L * 1024L;
        private const long BytesInGigaByte = 1024L * BytesInMegaByte;

        /// <summary>
        /// All three fields are set once in the constructor. The collection is the only one a
        /// collector writes to, and subclasses reach it through the DataCollection property.
        /// </summary>
        private readonly ManagementEndpoint _managementEndpoint;
        private readonly IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> _hypervisor;
        private readonly DataCollection _dataCollection;

        protected Collector(ManagementEndpoint managementEndpoint, IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> hypervisor)
        {
            _managementEndpoint = managementEndpoint;
            _hypervisor = hypervisor;
            // None of the collectors shown changes Status. ManagementEnpointName is copied from
            // the endpoint, so it can later be renamed without touching the endpoint.
            _dataCollection = new DataCollection
            {
                Status = CollectionStatus.Success,
                ManagementEnpointName = managementEndpoint.Name
            };
        }

        public ManagementEndpoint ManagementEndpoint
        {
            get { return _managementEndpoint; }
        }

        protected IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> Hypervisor
        {
            get { return _hypervisor; }
        }

        public DataCollection DataCollection
        {
            get { return _dataCollection; }
        }

        /// <summary>
        /// This overwrites only the name stored in the collection. ManagementEndpoint itself, and
        /// what Collect queries, stay the same.
        /// </summary>
        public void SetManagementEndpointName(string managementEndpointName)
        {
            _dataCollection.ManagementEnpointName = managementEndpointName;
        }

        /// <summary>
        /// Implementations query Hypervisor for ManagementEndpoint and append to DataCollection.
        /// Callers read DataCollection after this returns.
        /// </summary>
        public abstract void Collect();

        /// <summary>
        /// Integer division truncates: 1,572,864 bytes (1.5 MB) gives 1, and anything under
        /// 1,048,576 bytes gives 0.
        /// </summary>
        protected static long ToMegaBytes(long bytes)
        {
            return bytes / BytesInMegaByte;
        }

        /// <summary>
        /// This also truncates: 2,684,354,560 bytes (2.5 GB) gives 2.
        /// </summary>
        protected static long ToGigaBytes(long bytes)
        {
            return bytes / BytesInGigaByte;
        }

        /// <summary>
        /// A machine with its state and place; the host (or pool) name is given by the caller.
        /// </summary>
        protected virtual CollectedObject XlateMachine(TMachine machine, string parentName)
        {
            // The machine's identity serves both as the object's key and as its UUID property.
            var collectedMachine = new CollectedObject(machine.Identity, CollectedObjectType.VirtualMachine);
            collectedMachine.AddProperty(VMPropertyNames.VMName, machine.Name);
            collectedMachine.AddProperty(VMPropertyNames.UUID, machine.Identity);
            // The raw state goes under the VM property name and the normalised
            // On/Off/Paused/Other/Unknown name under the generic one, so every machine carries
            // both.
            collectedMachine.AddProperty(VMPropertyNames.State, machine.MachineState);
            collectedMachine.AddProperty(PropertyNames.State, XlateObjectsHelper.GetStateName(machine.MachineState));
            // This holds whatever the caller passes: a raw identity from CollectState, or a
            // resolved name from CollectInventory.
            collectedMachine.AddProperty(VMPropertyNames.Hostname, parentName);
            collectedMachine.AddProperty(HostPropertyNames.ParentIdentity, machine.ParentIdentity);
            collectedMachine.AddProperty(PropertyNames.DnsName, machine.Endpoint);
            return collectedMachine;
        }

        /// <summary>
        /// Name of the host or cluster with that identity, or the identity itself when none has it.
        /// </summary>
        protected string GetParentName(ManagementObjectCollection<Host> hosts, ManagementObjectCollection<Cluster> clusters, string parentIdentity)
        {
            // Clusters are searched before hosts, so an identity present in both resolves to the
            // cluster's name. A null identity skips both lookups and returns null.
            if (parentIdentity != null && clusters.ContainsItemWithIdentity(parentIdentity))
            {
                return clusters.GetItemByIdentity(parentIdentity).Name;
            }
            if (parentIdentity != null && hosts.ContainsItemWithIdentity(parentIdentity))
            {
                return hosts.GetItemByIdentity(parentIdentity).Name;
            }
            // An identity found in neither collection comes back unchanged, so the caller still
            // has something to report.
            return parentIdentity;
        }
    }

    /// <summary>
    /// Power state of every machine of the endpoint.
    /// </summary>
    public class CollectState<TMachine, TDisk, TNetworkInterfaceCard> : Collector<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        public CollectState(ManagementEndpoint managementEndpoint, IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> hypervisor)
            : base(managementEndpoint, hypervisor)
        {
        }

        public override void Collect()
        {
            // No hosts or clusters are fetched here, so the parent identity is passed as the host
            // name without being resolved. The machine gets only the base properties.
            foreach (var machine in Hypervisor.GetMachines(ManagementEndpoint))
            {
                DataCollection.AddObject(XlateMachine(machine, machine.ParentIdentity));
            }
        }
    }

    /// <summary>
    /// The averaged performance counters (cpu.usage.average, ...) of every machine of the endpoint.
    /// </summary>
    public class CollectPerformance<TMachine, TDisk, TNetworkInterfaceCard> : Collector<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        public CollectPerformance(ManagementEndpoint managementEndpoint, IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> hypervisor)
            : base(managementEndpoint, hypervisor)
        {
        }

        public override void Collect()
        {
            foreach (var machine in Hypervisor.GetBasicMachinePerfMetrics(ManagementEndpoint))
            {
                // Each machine gets one object, typed VMPerformance rather than VirtualMachine and
                // keyed by the machine's identity.
                var collectedMachine = new CollectedObject(machine.Identity, CollectedObjectType.VMPerformance);
                collectedMachine.AddProperty(VMPropertyNames.VMName, machine.Name);
                collectedMachine.AddProperty(VMPropertyNames.UUID, machine.Identity);
                // Each metric becomes a property named after its counter, for example
                // cpu.usage.average with its value. The Timestamp property is written once per
                // metric.
                foreach (var metric in machine.PerfMetrics)
                {
                    collectedMachine.AddProperty(metric.CounterName, metric.Value);
                    collectedMachine.AddProperty(PropertyNames.Timestamp, metric.TimeStamp);
                }
                DataCollection.AddObject(collectedMachine);
            }
        }
    }

    /// <summary>
    /// Hosts, clusters, storage pools, networks, machines with their disks and network cards, and
    /// templates of the endpoint.
    /// </summary>
    public class CollectInventory<TMachine, TDisk, TNetworkInterfaceCard> : Collector<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        public CollectInventory(ManagementEndpoint managementEndpoint, IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> hypervisor)
            : base(managementEndpoint, hypervisor)
        {
        }

        protected ManagementObjectCollection<Host> Hosts { get; private set; }

        protected ManagementObjectCollection<Cluster> Clusters { get; private set; }

        protected ManagementObjectCollection<StoragePool> StoragePools { get; private set; }

        protected ManagementObjectCollection<Network> Networks { get; private set; }

        protected ManagementObjectCollection<TMachine> Machines { get; private set; }

        protected ManagementObjectCollection<TMachine> Templates { get; private set; }

        public override void Collect()
        {
            // All six queries run before any translation. CollectMachines reads Hosts and
            // Clusters, and these properties stay null until Collect has run, so the overridable
            // Collect* steps depend on being called from here.
            Hosts = Hypervisor.GetHosts(ManagementEndpoint);
            Clusters = Hypervisor.GetClusters(ManagementEndpoint);
            StoragePools = Hypervisor.GetStoragePools(ManagementEndpoint);
            Networks = Hypervisor.GetNetworks(ManagementEndpoint);
            Machines = Hypervisor.GetMachines(ManagementEndpoint);
            Templates = Hypervisor.GetTemplates(ManagementEndpoint);

            // Objects are appended in this order: hosts, clusters, storage pools, networks,
            // machines, then templates.
            CollectHosts();
            CollectStoragePools();
            CollectNetworks();
            CollectMachines();
        }

        protected virtual void CollectHosts()
        {
            foreach (var host in Hosts)
            {
                // Clusters go through the same translation, so Cluster must be convertible to
                // Host. Only the object type passed in tells them apart.
                DataCollection.AddObject(XlateHost(host, CollectedObjectType.Host));
            }
            foreach (var cluster in Clusters)
            {
                DataCollection.AddObject(XlateHost(cluster, CollectedObjectType.Cluster));
            }
        }

        private static CollectedObject XlateHost(Host host, CollectedObjectType type)
        {
            var collectedHost = new CollectedObject(host.Identity, type);
            collectedHost.AddProperty(HostPropertyNames.Name, host.Name);
            // The name is stored under both the host-specific key and the generic key.
            collectedHost.AddProperty(PropertyNames.Name, host.Name);
            collectedHost.AddProperty(HostPropertyNames.Description, host.Description);
            collectedHost.AddProperty(HostPropertyNames.CpuCount, host.CPU);
            // Memory is reported in whole megabytes, truncated by ToMegaBytes.
            collectedHost.AddProperty(HostPropertyNames.MemorySize, ToMegaBytes(host.Memory));
            collectedHost.AddProperty(HostPropertyNames.ParentIdentity, host.ParentIdentity);
            collectedHost.AddProperty(PropertyNames.IsCluster, host.IsCluster);
            // Identity lists are flattened to comma-separated strings, so p1 and p2 become
            // "p1,p2". An empty list gives an empty string.
            collectedHost.AddProperty("StoragePoolIdentities", string.Join(",", host.StoragePoolIdentities));
            collectedHost.AddProperty("NetworkIdentities", string.Join(",", host.NetworkIdentities));
            return collectedHost;
        }

        protected virtual void CollectStoragePools()
        {
            foreach (var storagePool in StoragePools)
            {
                var collectedPool = new CollectedObject(storagePool.Identity, CollectedObjectType.Storage);
                collectedPool.AddProperty(PropertyNames.Name, storagePool.Name);
                collectedPool.AddProperty(PropertyNames.Type, storagePool.StoragePoolType);
                // Capacity, free space and used space are each truncated to whole gigabytes
                // separately, so they need not add up. A 3 GB pool with 1.5 GB free and 1.5 GB
                // used reports 3, 1 and 1.
                collectedPool.AddProperty(PropertyNames.Capacity, ToGigaBytes(storagePool.Size));
                collectedPool.AddProperty(PropertyNames.FreeCapacity, ToGigaBytes(storagePool.FreeSpace));
                collectedPool.AddProperty(PropertyNames.UsedCapacity, ToGigaBytes(storagePool.Used));
                collectedPool.AddProperty(PropertyNames.NameInStorageArray, storagePool.NameInStorageArray);
                collectedPool.AddProperty(HostPropertyNames.ParentIdentity, storagePool.ParentIdentity);
                DataCollection.AddObject(collectedPool);
            }
        }

        protected virtual void CollectNetworks()
        {
            foreach (var network in Networks)
            {
                var collectedNetwork = new CollectedObject(network.Identity, CollectedObjectType.Network);
                collectedNetwork.AddProperty(PropertyNames.Name, network.Name);
                collectedNetwork.AddProperty(HostPropertyNames.ParentIdentity, network.ParentIdentity);
                DataCollection.AddObject(collectedNetwork);
            }
        }

        protected virtual void CollectMachines()
        {
            foreach (var machine in Machines)
            {
                // The parent identity is resolved to a cluster or host name through the lists
                // fetched in Collect. CollectState does not do this.
                DataCollection.AddObject(XlateMachine(machine, GetParentName(Hosts, Clusters, machine.ParentIdentity)));
            }
            // Templates go through the same machine translation and differ only by the extra
            // IsTemplate flag.
            foreach (var template in Templates)
            {
                var collectedTemplate = XlateMachine(template, GetParentName(Hosts, Clusters, template.ParentIdentity));
                collectedTemplate.AddProperty(PropertyNames.IsTemplate, true);
                DataCollection.AddObject(collectedTemplate);
            }
        }

        /// <summary>
        /// Adds size, processors, memory, dates, disks and network cards to the state the base reports.
        /// </summary>
        protected override CollectedObject XlateMachine(TMachine machine, string parentName)
        {
            // The override starts from the base properties (name, identity, state and host) and
            // adds the inventory ones on top. Both machines and templates come through here.
            var collectedMachine = base.XlateMachine(machine, parentName);
            collectedMachine.AddProperty(VMPropertyNames.Notes, machine.Description);
            collectedMachine.AddProperty(VMPropertyNames.CPUCount, machine.NumberOfProcessors);
            // Memory is reported in whole megabytes. The division is unsigned integer division, so
            // it truncates.
            collectedMachine.AddProperty(VMPropertyNames.Memory, machine.MemoryInBytes / (1024ul * 1024ul));
            collectedMachine.AddProperty(PropertyNames.CreatedDate, machine.CreatedDate);
            collectedMachine.AddProperty(PropertyNames.LastPowerOnDate, machine.LastPowerOnDate);
            collectedMachine.AddProperty(PropertyNames.LastPowerOffDate, machine.LastPowerOffDate);

            // Bytes are summed before converting, so the total can exceed the sum of the per-disk
            // figures. Two disks of 1.5 GB each report 1 GB apiece but a total of 3 GB.
            ulong totalDiskBytes = 0;
            // Disks and cards are walked in the order that machine.Order returns. That order fixes
            // the order of the child objects and the card indexes.
            foreach (var disk in machine.Order(machine.Disks))
            {
                var collectedDisk = new CollectedObject(disk.Identity, CollectedObjectType.VirtualMachineDisk);
                collectedDisk.AddProperty(PropertyNames.Name, disk.Name);
                collectedDisk.AddProperty(PropertyNames.Capacity, disk.SizeInBytes / (1024ul * 1024ul * 1024ul));
                collectedDisk.AddProperty(PropertyNames.StoragePoolName, disk.StoragePoolName);
                collectedMachine.AddChild(collectedDisk);
                totalDiskBytes += disk.SizeInBytes;
            }
            collectedMachine.AddProperty(VMPropertyNames.TotalDiskUsage, totalDiskBytes / (1024ul * 1024ul * 1024ul));

            var index = 0;
            // The index counts from 0 in that order, so the first card's name and MAC go under the
            // keys formed for 0, the second card's under the keys for 1, and so on.
            foreach (var networkInterfaceCard in machine.Order(machine.NetworkInterfaceCards))
            {
                collectedMachine.AddProperty(PropertyBagKeys.FormNetworkInterfaceCardNameKey(index), networkInterfaceCard.NetworkName);
                // A card without a MAC address still gets its key, with a null value.
                collectedMachine.AddProperty(PropertyBagKeys.FormNetworkInterfaceCardMacAddressKey(index), networkInterfaceCard.MacAddress == null ? null : networkInterfaceCard.MacAddress.Address);
                index++;
            }
            return collectedMachine;
        }
    }

    /// <summary>Translates the agent's objects into the objects of a data collection.</summary>
    public static class XlateObjectsHelper
    {
        /// <summary>A machine's identity, name and power state.</summary>
        public static CollectedObject XlateVirtualMachinePowerState<TMachine, TDisk, TNetworkInterfaceCard>(TMachine machine)
            where TMachine : Machine<TDisk, TNetworkInterfaceCard>
            where TDisk : Disk
            where TNetworkInterfaceCard : NetworkInterfaceCard
        {
            // This is lighter than the collectors' translation: it adds only the generic name and
            // the normalised state. TDisk and TNetworkInterfaceCard cannot be inferred from the
            // argument, so callers must supply all three type arguments.
            var collectedObject = new CollectedObject(machine.Identity, CollectedObjectType.VirtualMachine);
            collectedObject.AddProperty(PropertyNames.Name, machine.Name);
            collectedObject.AddProperty(PropertyNames.State, GetStateName(machine.MachineState));
            return collectedObject;
        }

        /// <summary>The state as On, Off, Paused, Other or Unknown, whatever name the hypervisor gives it.</summary>
        public static string GetStateName(MachineState state)
        {
            // For example, Running gives On, Halted or Stopped give Off, and Suspended gives
            // Paused. Any value not listed here falls to Unknown.
            switch (state)
            {
                case MachineState.On:
                case MachineState.Running:
                    return "On";
                case MachineState.Off:
                case MachineState.Halted:
                case MachineState.Stopped:
                    return "Off";
                case MachineState.Paused:
                case MachineState.Suspended:
                    return "Paused";
                case MachineState.Other:
                    return "Other";
                default:
                    return "Unknown";
            }
        }
    }
}
