using System;
using System.Collections.Generic;
using System.Net;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// A physical host with its capacity and the storage pools and networks it reaches.
    /// </summary>
    public class Host : BaseManagementAgentObject
    {
        private readonly List<string> _resourcePoolIdentities = new List<string>();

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

        public bool IsCluster { get; set; }

        public string HostUuid { get; set; }

        public string DatacenterExternalReferenceId { get; set; }

        public bool IsTpmEnabled { get; set; }

        public List<string> ResourcePoolIdentities
        {
            get { return _resourcePoolIdentities; }
        }

        public List<string> StoragePoolIdentities { get; private set; }

        public List<string> NetworkIdentities { get; private set; }
    }

    /// <summary>
    /// A group of hosts (a pool) managed as one, reached through its master.
    /// </summary>
    public class Cluster : Host
    {
        private readonly List<string> _hostIdentities = new List<string>();

        public Cluster()
        {
            IsCluster = true;
        }

        public Cluster(string name, string description) : base(name, description)
        {
            IsCluster = true;
        }

        public bool IsHighlyAvailable { get; set; }

        public bool IsDataReplicated { get; set; }

        public List<string> HostIdentities
        {
            get { return _hostIdentities; }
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
        private readonly Dictionary<string, StoragePool> _children = new Dictionary<string, StoragePool>();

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

        public long LargestFreeSize { get; set; }

        public bool IsSdrsEnabled { get; set; }

        /// <summary>Member pools of a pool cluster, by name.</summary>
        public Dictionary<string, StoragePool> Children
        {
            get { return _children; }
        }

        public StoragePool Parent { get; private set; }

        public void AddChild(StoragePool child)
        {
            child.Parent = this;
            _children[child.Name] = child;
        }
    }

    public class ResourcePool : BaseManagementAgentObject
    {
        public ResourcePool()
        {
        }

        public ResourcePool(string name, string description) : base(name, description)
        {
        }
    }

    public class BasicMachinePerfMetrics : BaseManagementAgentObject
    {
        private readonly List<WellaNor.Common.PerfMetrics> _perfMetrics = new List<WellaNor.Common.PerfMetrics>();

        public List<WellaNor.Common.PerfMetrics> PerfMetrics
        {
            get { return _perfMetrics; }
        }
    }

    /// <summary>
    /// Where an OVF or OVA package is fetched from.
    /// </summary>
    public class OvfServerInfo
    {
        public Uri Url { get; set; }

        public NetworkCredential Credentials { get; set; }

        public WebProxy Proxy { get; set; }

        public bool TrustAllCerts { get; set; }

        public string Thumbprint { get; set; }
    }

    public class SnapshotRequest
    {
    }

    public class MigrationRequest
    {
    }
}

namespace WellaNor.Common
{
    /// <summary>One averaged sample of a performance counter such as "cpu.usage.average".</summary>
    public class PerfMetrics
    {
        public string CounterName { get; set; }

        public DateTime TimeStamp { get; set; }

        public double Value { get; set; }
    }
}
