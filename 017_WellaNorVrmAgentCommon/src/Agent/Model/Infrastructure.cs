using System.Collections.Generic;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// A physical host with its capacity and the storage pools and networks it reaches.
    /// </summary>
    public class Host : BaseManagementAgentObject
    {
        public Host()
        {
            StoragePoolIdentities = new List<string>();
            NetworkIdentities = new List<string>();
        }

        public Host(string name, string description) : base(name, description)
        {
            StoragePoolIdentities = new List<string>();
            NetworkIdentities = new List<string>();
        }

        public int CPU { get; set; }

        public long Memory { get; set; }

        public long MemoryUsed { get; set; }

        public virtual bool IsCluster
        {
            get { return false; }
        }

        public List<string> StoragePoolIdentities { get; private set; }

        public List<string> NetworkIdentities { get; private set; }
    }

    /// <summary>
    /// A group of hosts (a pool) managed as one, reached through its master.
    /// </summary>
    public class Cluster : Host
    {
        public Cluster()
        {
        }

        public Cluster(string name, string description) : base(name, description)
        {
        }

        public override bool IsCluster
        {
            get { return true; }
        }

        /// <summary>
        /// Address of the host that manages the cluster.
        /// </summary>
        public string MasterEndpoint { get; set; }
    }

    public class Network : BaseManagementAgentObject
    {
        public Network()
        {
            VirtualInterfaces = new List<NetworkInterfaceCard>();
            PhysicalInterfaces = new List<NetworkInterfaceCard>();
        }

        public Network(string name, string description) : base(name, description)
        {
            VirtualInterfaces = new List<NetworkInterfaceCard>();
            PhysicalInterfaces = new List<NetworkInterfaceCard>();
        }

        public List<NetworkInterfaceCard> VirtualInterfaces { get; private set; }

        public List<NetworkInterfaceCard> PhysicalInterfaces { get; private set; }
    }

    /// <summary>
    /// A storage pool (storage repository, datastore, volume) with its size and the disks in it.
    /// </summary>
    public class StoragePool : BaseManagementAgentObject
    {
        public StoragePool()
        {
            Disks = new ManagementObjectCollection<Disk>();
            IsCarvable = true;
        }

        public StoragePool(string name, string description) : base(name, description)
        {
            Disks = new ManagementObjectCollection<Disk>();
            IsCarvable = true;
        }

        /// <summary>
        /// Capacity in bytes.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Used space in bytes.
        /// </summary>
        public long Used { get; set; }

        public long FreeSpace
        {
            get { return Size - Used; }
        }

        public bool IsShared { get; set; }

        /// <summary>
        /// Whether new disks can be created in the pool (false for ISO libraries and devices).
        /// </summary>
        public bool IsCarvable { get; set; }

        public StoragePoolType StoragePoolType { get; set; }

        /// <summary>
        /// Name of the pool on the storage array (the export path of an NFS share).
        /// </summary>
        public string NameInStorageArray { get; set; }

        public ManagementObjectCollection<Disk> Disks { get; private set; }
    }

    public class ResourcePool : BaseManagementAgentObject
    {
    }

    public class BasicMachinePerfMetrics : BaseManagementAgentObject
    {
    }

    /// <summary>
    /// Where an OVF package is fetched from.
    /// </summary>
    public class OvfServerInfo
    {
    }

    public class SnapshotRequest
    {
    }

    public class MigrationRequest
    {
    }
}
