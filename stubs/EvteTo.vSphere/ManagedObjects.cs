// Stand-in for the managed objects of a vCenter server (EvteTo.vSphere SDK): the state of each
// inventory object, whose public members are the properties the property collector serves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EvteTo.vSphere
{
    internal abstract class Mo
    {
        internal ManagedObjectReference Self;
        internal VimInventory Inv;
        internal abstract string Type { get; }
    }

    internal abstract class EntityMo : Mo
    {
        public string name;
        public ManagedObjectReference parent;
        /// <summary>
        /// Every entity starts out green here. vCenter works out this status from the entity's
        /// alarms and health.
        /// </summary>
        public ManagedEntityStatus overallStatus = ManagedEntityStatus.green;
        internal readonly List<ManagedObjectReference> RecentTasks = new List<ManagedObjectReference>();
        public ManagedObjectReference[] recentTask { get { return RecentTasks.ToArray(); } }
    }

    internal class FolderMo : EntityMo
    {
        internal readonly List<ManagedObjectReference> Children = new List<ManagedObjectReference>();
        public ManagedObjectReference[] childEntity { get { return Children.ToArray(); } }
        internal override string Type { get { return "Folder"; } }
    }

    internal class StoragePodMo : FolderMo
    {
        public PodStorageDrsEntry podStorageDrsEntry;
        internal override string Type { get { return "StoragePod"; } }

        public StoragePodSummary summary
        {
            get
            {
                var members = Children.Select(c => Inv.Get<DatastoreMo>(c)).Where(d => d != null).ToList();
                return new StoragePodSummary
                {
                    name = name,
                    capacity = members.Sum(d => d.Capacity),
                    freeSpace = members.Sum(d => d.FreeSpace)
                };
            }
        }
    }

    internal class DatacenterMo : EntityMo
    {
        public ManagedObjectReference vmFolder;
        public ManagedObjectReference hostFolder;
        public ManagedObjectReference datastoreFolder;
        public ManagedObjectReference networkFolder;
        internal readonly List<ManagedObjectReference> Datastores = new List<ManagedObjectReference>();
        internal readonly List<ManagedObjectReference> Networks = new List<ManagedObjectReference>();
        public ManagedObjectReference[] datastore { get { return Datastores.ToArray(); } }
        public ManagedObjectReference[] network { get { return Networks.ToArray(); } }
        internal override string Type { get { return "Datacenter"; } }
    }

    internal class ComputeResourceMo : EntityMo
    {
        internal readonly List<ManagedObjectReference> Hosts = new List<ManagedObjectReference>();
        public ManagedObjectReference resourcePool;
        public ManagedObjectReference environmentBrowser;
        public ManagedObjectReference[] host { get { return Hosts.ToArray(); } }

        public ManagedObjectReference[] datastore
        {
            get { return Hosts.SelectMany(h => Inv.Get<HostMo>(h).Datastores).Distinct().ToArray(); }
        }

        public ManagedObjectReference[] network
        {
            get { return Hosts.SelectMany(h => Inv.Get<HostMo>(h).Networks).Distinct().ToArray(); }
        }

        internal override string Type { get { return "ComputeResource"; } }
    }

    internal class ClusterMo : ComputeResourceMo
    {
        public ClusterConfigInfo configuration;
        public ClusterConfigInfoEx configurationEx
        {
            // This carries only the HA and DRS settings. vCenter's extended cluster configuration
            // also holds rules, groups, machine overrides and other settings.
            get { return new ClusterConfigInfoEx { dasConfig = configuration.dasConfig, drsConfig = configuration.drsConfig }; }
        }
        internal override string Type { get { return "ClusterComputeResource"; } }
    }

    internal class HostMo : EntityMo
    {
        public HostRuntimeInfo runtime;
        public HostHardwareInfo hardware;
        public HostCapability capability;
        internal readonly List<ManagedObjectReference> Datastores = new List<ManagedObjectReference>();
        internal readonly List<ManagedObjectReference> Networks = new List<ManagedObjectReference>();
        internal readonly List<ManagedObjectReference> Vms = new List<ManagedObjectReference>();
        public ManagedObjectReference[] datastore { get { return Datastores.ToArray(); } }
        public ManagedObjectReference[] network { get { return Networks.ToArray(); } }
        public ManagedObjectReference[] vm { get { return Vms.ToArray(); } }

        /// <summary>Memory in use is the memory of the powered-on machines on the host.</summary>
        public HostListSummary summary
        {
            get
            {
                var used = Vms.Select(v => Inv.Get<VirtualMachineMo>(v))
                    .Where(v => v != null && v.runtime.powerState == VirtualMachinePowerState.poweredOn)
                    .Sum(v => v.config.hardware.memoryMB);
                // Only the host reference and one quick-stats figure are filled in. That figure
                // adds up the configured memory of the powered-on machines, so two running
                // machines of 2048 MB give 4096. vCenter reports measured usage and fills many
                // more summary fields.
                return new HostListSummary { host = Self, quickStats = new HostListSummaryQuickStats { overallMemoryUsage = used } };
            }
        }

        internal override string Type { get { return "HostSystem"; } }
    }

    internal class ResourcePoolMo : EntityMo
    {
        public ManagedObjectReference owner;
        internal readonly List<ManagedObjectReference> Pools = new List<ManagedObjectReference>();
        internal readonly List<ManagedObjectReference> Vms = new List<ManagedObjectReference>();
        public ManagedObjectReference[] resourcePool { get { return Pools.ToArray(); } }
        public ManagedObjectReference[] vm { get { return Vms.ToArray(); } }
        internal override string Type { get { return "ResourcePool"; } }
    }

    internal class DatastoreFile
    {
        internal long Size;
        internal object Content;
    }

    internal class DatastoreMo : EntityMo
    {
        internal string Url;
        internal string DsType;
        internal long Capacity;
        internal long BaseUsed;
        internal string NfsRemoteHost;
        internal string NfsRemotePath;
        internal readonly List<ManagedObjectReference> Hosts = new List<ManagedObjectReference>();

        /// <summary>Paths relative to the datastore root; directories end with "/".</summary>
        internal readonly SortedDictionary<string, DatastoreFile> Files = new SortedDictionary<string, DatastoreFile>(StringComparer.Ordinal);
        public ManagedObjectReference browser;
        public ManagedObjectReference[] host { get { return Hosts.ToArray(); } }

        internal long FreeSpace
        {
            get { return Capacity - BaseUsed - Files.Values.Sum(f => f.Size); }
        }

        public ManagedObjectReference[] vm
        {
            get { return Inv.All<VirtualMachineMo>().Where(v => v.datastore.Contains(Self)).Select(v => v.Self).ToArray(); }
        }

        public DatastoreSummary summary
        {
            get
            {
                // Accessible is always true here. vCenter reports false when the datastore cannot
                // be reached.
                return new DatastoreSummary
                {
                    datastore = Self,
                    name = name,
                    url = Url,
                    capacity = Capacity,
                    freeSpace = FreeSpace,
                    type = DsType,
                    accessible = true,
                    multipleHostAccess = Hosts.Count > 1
                };
            }
        }

        public DatastoreInfo info
        {
            get
            {
                if (NfsRemotePath != null)
                {
                    return new NasDatastoreInfo { name = name, url = Url, freeSpace = FreeSpace, nas = new HostNasVolume { remoteHost = NfsRemoteHost, remotePath = NfsRemotePath } };
                }
                // A datastore that is not NFS gets a plain DatastoreInfo here. vCenter gives VMFS
                // datastores a VmfsDatastoreInfo that carries their volume details.
                return new DatastoreInfo { name = name, url = Url, freeSpace = FreeSpace };
            }
        }

        internal override string Type { get { return "Datastore"; } }
    }

    internal class NetworkMo : EntityMo
    {
        internal readonly List<ManagedObjectReference> Hosts = new List<ManagedObjectReference>();
        public ManagedObjectReference[] host { get { return Hosts.ToArray(); } }

        public ManagedObjectReference[] vm
        {
            get { return Inv.All<VirtualMachineMo>().Where(v => v.network.Contains(Self)).Select(v => v.Self).ToArray(); }
        }

        public NetworkSummary summary
        {
            // Accessible is fixed at true, while vCenter reports false for a network its hosts
            // cannot reach.
            get { return new NetworkSummary { network = Self, name = name, accessible = true }; }
        }

        internal override string Type { get { return "Network"; } }
    }

    internal class DistributedVirtualPortgroupMo : NetworkMo
    {
        public string key;
        internal string SwitchName;
        internal string SwitchUuid;
        internal override string Type { get { return "DistributedVirtualPortgroup"; } }
    }

    internal class VirtualMachineMo : EntityMo
    {
        public VirtualMachineConfigInfo config;
        public VirtualMachineRuntimeInfo runtime;
        public GuestInfo guest;
        public ManagedObjectReference resourcePool;
        public VirtualMachineSnapshotInfo snapshot;
        internal ManagedByInfo ManagedBy;
        internal bool ToolsInstalled;
        internal bool ToolsInstallerMounted;
        internal CustomizationSpec PendingCustomization;
        internal readonly Dictionary<int, string> CustomValues = new Dictionary<int, string>();

        public CustomFieldDef[] availableField
        {
            get { return Inv.FieldDefs.Where(f => f.managedObjectType == null || f.managedObjectType == "VirtualMachine").ToArray(); }
        }

        public CustomFieldValue[] customValue
        {
            get { return CustomValues.Select(v => (CustomFieldValue)new CustomFieldStringValue { key = v.Key, value = v.Value }).ToArray(); }
        }

        public ManagedObjectReference[] network
        {
            get
            {
                return config.hardware.device.OfType<VirtualEthernetCard>()
                    .Select(n => Inv.NetworkOfBacking(n.backing)).Where(n => n != null).Distinct().ToArray();
            }
        }

        public ManagedObjectReference[] datastore
        {
            get
            {
                var paths = config.hardware.device.OfType<VirtualDisk>()
                    .Select(d => ((VirtualDeviceFileBackingInfo)d.backing).fileName).ToList();
                paths.Add(config.files.vmPathName);
                return paths.Select(p => Inv.DatastoreOfPath(p)).Where(d => d != null).Select(d => d.Self).Distinct().ToArray();
            }
        }

        public VirtualMachineSummary summary
        {
            get
            {
                // Only the machine reference and a few config fields are filled in. vCenter's
                // machine summary also carries runtime, guest, storage and quick-stats data.
                return new VirtualMachineSummary
                {
                    vm = Self,
                    config = new VirtualMachineConfigSummary { name = name, template = config.template, vmPathName = config.files.vmPathName, managedBy = ManagedBy }
                };
            }
        }

        internal override string Type { get { return "VirtualMachine"; } }
    }

    internal class TaskMo : Mo
    {
        public TaskInfo info;
        internal override string Type { get { return "Task"; } }
    }

    internal class HttpNfcLeaseMo : Mo
    {
        internal string State = "ready";
        public HttpNfcLeaseInfo info;
        public LocalizedMethodFault error;
        public int initializeProgress = 100;
        internal int Progress;

        /// <summary>
        /// The SOAP proxy has no type for the lease state, so it hands the value over as the raw
        /// XML nodes: the xsi:type attribute followed by the text.
        /// </summary>
        public XmlNode[] state
        {
            get
            {
                var document = new XmlDocument();
                var typeAttribute = document.CreateAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
                typeAttribute.Value = "HttpNfcLeaseState";
                return new XmlNode[] { typeAttribute, document.CreateTextNode(State) };
            }
        }

        internal override string Type { get { return "HttpNfcLease"; } }
    }

    internal class PerformanceManagerMo : Mo
    {
        public PerfCounterInfo[] perfCounter;
        public PerfInterval[] historicalInterval;
        internal override string Type { get { return "PerformanceManager"; } }
    }

    internal class CustomizationSpecManagerMo : Mo
    {
        public CustomizationSpecInfo[] info
        {
            get { return Inv.CustomizationSpecs.Values.Select(s => s.info).ToArray(); }
        }
        internal override string Type { get { return "CustomizationSpecManager"; } }
    }

    internal class CustomFieldsManagerMo : Mo
    {
        public CustomFieldDef[] field { get { return Inv.FieldDefs.ToArray(); } }
        internal override string Type { get { return "CustomFieldsManager"; } }
    }

    internal class EnvironmentBrowserMo : Mo
    {
        internal ManagedObjectReference ComputeResource;
        internal override string Type { get { return "EnvironmentBrowser"; } }
    }

    internal class DatastoreBrowserMo : Mo
    {
        internal ManagedObjectReference Datastore;
        public ManagedObjectReference[] datastore { get { return new[] { Datastore }; } }
        internal override string Type { get { return "HostDatastoreBrowser"; } }
    }

    /// <summary>Service objects that carry no properties the agent reads.</summary>
    internal class ServiceMo : Mo
    {
        private readonly string type;

        internal ServiceMo(string type)
        {
            this.type = type;
        }

        internal override string Type { get { return type; } }
    }
}
