using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WellaNor.Generic.Messaging.Model;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Collects what an endpoint holds into a data collection for the server.
    /// </summary>
    public abstract class Collector<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        private readonly DataCollection dataCollection = new DataCollection { Status = CollectionStatus.Success };

        protected Collector(ManagementEndpoint managementEndpoint, IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> hypervisor)
        {
            ManagementEndpoint = managementEndpoint;
            Hypervisor = hypervisor;
            dataCollection.ManagementEnpointName = managementEndpoint.Name;
        }

        public ManagementEndpoint ManagementEndpoint { get; private set; }

        public IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> Hypervisor { get; private set; }

        public DataCollection DataCollection
        {
            get { return dataCollection; }
        }

        public void SetManagementEndpointName(string managementEndpointName)
        {
            dataCollection.ManagementEnpointName = managementEndpointName;
        }

        public abstract void Collect();
    }

    /// <summary>
    /// Collects the inventory of an endpoint: its hosts and clusters, storage, networks, resource
    /// pools and machines (with their disks and network cards).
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

        protected ManagementObjectCollection<TMachine> Machines { get; private set; }

        protected ManagementObjectCollection<StoragePool> StoragePools { get; private set; }

        public override void Collect()
        {
            StoragePools = Hypervisor.GetStoragePools(ManagementEndpoint);
            Machines = Hypervisor.GetMachines(ManagementEndpoint);

            CollectHosts();
            CollectStoragePools();
            CollectNetworks();
            CollectResourcePools();
            CollectMachines();
        }

        protected virtual void CollectHosts()
        {
            foreach (var cluster in Hypervisor.GetClusters(ManagementEndpoint))
            {
                var collectedCluster = new CollectedObject(cluster.Identity, CollectedObjectType.Cluster);
                collectedCluster.AddProperty(PropertyNames.Name, cluster.Name);
                collectedCluster.AddProperty(PropertyNames.IsCluster, true);
                collectedCluster.AddProperty(PropertyNames.IsHAEnabled, cluster.IsHighlyAvailable);
                collectedCluster.AddProperty(PropertyNames.IsDRSEnabled, cluster.IsDataReplicated);
                collectedCluster.AddProperty(PropertyNames.CPUs, cluster.CPU);
                collectedCluster.AddProperty(PropertyNames.Memory, cluster.Memory);
                collectedCluster.AddProperty(PropertyNames.IsTpmEnabled, cluster.IsTpmEnabled);
                DataCollection.AddObject(collectedCluster);
            }

            foreach (var host in Hypervisor.GetHosts(ManagementEndpoint))
            {
                var collectedHost = new CollectedObject(host.Identity, CollectedObjectType.Host);
                collectedHost.AddProperty(PropertyNames.Name, host.Name);
                collectedHost.AddProperty(HostPropertyNames.ParentIdentity, host.ParentIdentity);
                collectedHost.AddProperty(HostPropertyNames.HostUuid, host.HostUuid);
                collectedHost.AddProperty(PropertyNames.IsCluster, host.IsCluster);
                collectedHost.AddProperty(PropertyNames.CPUs, host.CPU);
                collectedHost.AddProperty(PropertyNames.Memory, host.Memory);
                collectedHost.AddProperty(PropertyNames.IsTpmEnabled, host.IsTpmEnabled);
                DataCollection.AddObject(collectedHost);
            }
        }

        protected virtual void CollectStoragePools()
        {
            foreach (var pool in StoragePools)
            {
                var collectedPool = new CollectedObject(pool.Identity, CollectedObjectType.Storage);
                collectedPool.AddProperty(PropertyNames.Name, pool.Name);
                collectedPool.AddProperty(PropertyNames.Type, pool.StoragePoolType);
                collectedPool.AddProperty(PropertyNames.Capacity, pool.Size);
                collectedPool.AddProperty(PropertyNames.UsedCapacity, pool.Used);
                collectedPool.AddProperty(PropertyNames.FreeCapacity, pool.Size - pool.Used);
                if (!string.IsNullOrEmpty(pool.NameInStorageArray))
                {
                    collectedPool.AddProperty(PropertyNames.NameInStorageArray, pool.NameInStorageArray);
                }
                foreach (var child in pool.Children.Values)
                {
                    var collectedChild = new CollectedObject(child.Identity, CollectedObjectType.Storage);
                    collectedChild.AddProperty(PropertyNames.Name, child.Name);
                    collectedChild.AddProperty(PropertyNames.Capacity, child.Size);
                    collectedChild.AddProperty(PropertyNames.UsedCapacity, child.Used);
                    collectedPool.AddChild(collectedChild);
                }
                DataCollection.AddObject(collectedPool);
            }
        }

        protected virtual void CollectNetworks()
        {
            foreach (var network in Hypervisor.GetNetworks(ManagementEndpoint))
            {
                var collectedNetwork = new CollectedObject(network.Identity, CollectedObjectType.Network);
                collectedNetwork.AddProperty(PropertyNames.Name, network.Name);
                DataCollection.AddObject(collectedNetwork);
            }
        }

        protected virtual void CollectResourcePools()
        {
            foreach (var pool in Hypervisor.GetResourcePools(ManagementEndpoint))
            {
                var collectedPool = new CollectedObject(pool.Identity, CollectedObjectType.ResourcePool);
                collectedPool.AddProperty(PropertyNames.Name, pool.Name);
                collectedPool.AddProperty(HostPropertyNames.ParentIdentity, pool.ParentIdentity);
                DataCollection.AddObject(collectedPool);
            }
        }

        protected virtual void CollectMachines()
        {
            foreach (var machine in Machines)
            {
                DataCollection.AddObject(XlateMachine(machine, ManagementEndpoint.Name));
            }
        }

        /// <summary>A machine with its disks and network cards as child objects.</summary>
        protected virtual CollectedObject XlateMachine(TMachine machine, string parentName)
        {
            var collectedMachine = XlateObjectsHelper.XlateVirtualMachinePowerState<TMachine, TDisk, TNetworkInterfaceCard>(machine);
            collectedMachine.AddProperty(HostPropertyNames.ParentIdentity, parentName);
            collectedMachine.AddProperty(PropertyNames.IsTemplate, machine.IsTemplate);
            collectedMachine.AddProperty(PropertyNames.CPUs, machine.NumberOfProcessors);
            collectedMachine.AddProperty(PropertyNames.Memory, machine.MemoryInBytes / (1024 * 1024));
            collectedMachine.AddProperty(PropertyNames.GuestFamily, machine.OperatingSystemFamily);
            collectedMachine.AddProperty(PropertyNames.OSName, machine.OperatingSystem);
            collectedMachine.AddProperty(PropertyNames.HostName, machine.Endpoint);
            collectedMachine.AddProperty(PropertyNames.VMStoragePath, machine.VMStoragePath);
            collectedMachine.AddProperty(VMPropertyNames.Owner, machine.Owner);
            collectedMachine.AddProperty(VMPropertyNames.Notes, machine.Description);
            collectedMachine.AddProperty("ExternalReferenceId", machine.ExternalReferenceId);
            AddDate(collectedMachine, PropertyNames.CreatedDate, machine.CreatedDate);
            AddDate(collectedMachine, PropertyNames.LastPowerOnDate, machine.LastPowerOnDate);
            AddDate(collectedMachine, PropertyNames.LastPowerOffDate, machine.LastPowerOffDate);

            foreach (var disk in machine.Disks)
            {
                var collectedDisk = new CollectedObject(disk.Identity, CollectedObjectType.VirtualMachineDisk);
                collectedDisk.AddProperty(PropertyNames.Name, disk.Name);
                collectedDisk.AddProperty(PropertyNames.Capacity, disk.SizeInBytes);
                collectedDisk.AddProperty(PropertyNames.StoragePoolName, disk.StoragePoolName);
                collectedDisk.AddProperty(PropertyNames.DeviceID, disk.DeviceId);
                collectedDisk.AddProperty(PropertyNames.IsFixed, disk.IsFixed);
                collectedMachine.AddChild(collectedDisk);
            }

            foreach (var nic in machine.NetworkInterfaceCards)
            {
                var collectedNic = new CollectedObject(nic.ParentIdentity, CollectedObjectType.Network);
                collectedNic.AddProperty(PropertyNames.Name, nic.NetworkName);
                collectedNic.AddProperty(PropertyNames.MacAddress, nic.MacAddress == null ? null : nic.MacAddress.Address);
                if (!string.IsNullOrEmpty(nic.PortID))
                {
                    collectedNic.AddProperty(PropertyNames.PortID, nic.PortID);
                }
                collectedMachine.AddChild(collectedNic);
            }

            return collectedMachine;
        }

        private static void AddDate(CollectedObject collectedObject, string name, DateTime? date)
        {
            if (date.HasValue)
            {
                collectedObject.AddProperty(name, date.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>Collects the endpoint and the power state of each of its machines.</summary>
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
            DataCollection.AddObject(new CollectedObject(ManagementEndpoint.Name, CollectedObjectType.Host));
            foreach (var machine in Hypervisor.GetMachines(ManagementEndpoint))
            {
                DataCollection.AddObject(XlateObjectsHelper.XlateVirtualMachinePowerState<TMachine, TDisk, TNetworkInterfaceCard>(machine));
            }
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
            var collectedObject = new CollectedObject(machine.Identity, CollectedObjectType.VirtualMachine);
            collectedObject.AddProperty(PropertyNames.Name, machine.Name);
            collectedObject.AddProperty(PropertyNames.State, GetStateName(machine.MachineState));
            return collectedObject;
        }

        /// <summary>Named explicitly because several states share a value.</summary>
        private static string GetStateName(MachineState state)
        {
            switch (state)
            {
                case MachineState.On:
                    return "On";
                case MachineState.Off:
                    return "Off";
                case MachineState.Paused:
                    return "Paused";
                case MachineState.Other:
                    return "Other";
                default:
                    return "Unknown";
            }
        }
    }
}
