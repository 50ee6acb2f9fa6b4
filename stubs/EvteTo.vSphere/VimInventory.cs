// Stand-in for a vCenter server (what the vendor's SOAP proxy EvteTo.vSphere talks to): an
// in-memory inventory of datacenters, clusters, hosts, datastores (with their files), networks,
// resource pools and virtual machines. It is registered under the SDK address that the agent is
// configured with; VimService calls read and change it. The Add... methods build an inventory,
// from the user's inventory file (InventoryFile.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Xml;

namespace EvteTo.vSphere
{
    public partial class VimInventory
    {
        private static readonly Dictionary<string, VimInventory> Servers = new Dictionary<string, VimInventory>(StringComparer.OrdinalIgnoreCase);
        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal readonly object Sync = new object();
        private readonly Dictionary<string, Mo> objects = new Dictionary<string, Mo>();
        private readonly Dictionary<string, string> users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<CustomFieldDef> FieldDefs = new List<CustomFieldDef>();
        internal readonly Dictionary<string, CustomizationSpecItem> CustomizationSpecs = new Dictionary<string, CustomizationSpecItem>();
        private readonly List<Event> events = new List<Event>();
        private int nextId = 1;
        private readonly Random random = new Random();
        internal readonly ServiceContent Content;
        private readonly FolderMo root;

        /// <summary>
        /// Creates an empty inventory (a root folder and the service objects) and serves it at the
        /// given SDK address, e.g. https://vc.example/sdk, to the given user.
        /// </summary>
        public static VimInventory Register(string sdkUrl, string userName, string password)
        {
            var inventory = new VimInventory();
            inventory.users[userName] = password;
            lock (Servers)
            {
                Servers[Normalize(sdkUrl)] = inventory;
            }
            return inventory;
        }

        public static void Unregister(string sdkUrl)
        {
            lock (Servers)
            {
                Servers.Remove(Normalize(sdkUrl));
            }
        }

        internal static VimInventory Find(string url)
        {
            if (url == null)
            {
                return null;
            }
            LoadInventoryFile();
            lock (Servers)
            {
                VimInventory inventory;
                Servers.TryGetValue(Normalize(url), out inventory);
                return inventory;
            }
        }

        private static string Normalize(string url)
        {
            return url.TrimEnd('/');
        }

        private VimInventory()
        {
            root = Add(new FolderMo { name = "Datacenters" }, "group-d");
            // The about values are fixed. The performance manager offers only four counters, keyed
            // 1 to 4 and all averaged, while vCenter defines many more counters.
            Content = new ServiceContent
            {
                rootFolder = root.Self,
                about = new AboutInfo
                {
                    name = "vCenter Server",
                    fullName = "vCenter Server 6.0.0",
                    version = "6.0.0",
                    apiVersion = "6.0",
                    instanceUuid = Guid.NewGuid().ToString(),
                    licenseProductName = "vCenter Server",
                    licenseProductVersion = "6.0"
                },
                propertyCollector = Add(new ServiceMo("PropertyCollector"), "propertyCollector").Self,
                sessionManager = Add(new ServiceMo("SessionManager"), "SessionManager").Self,
                searchIndex = Add(new ServiceMo("SearchIndex"), "SearchIndex").Self,
                customFieldsManager = Add(new CustomFieldsManagerMo(), "CustomFieldsManager").Self,
                customizationSpecManager = Add(new CustomizationSpecManagerMo(), "CustomizationSpecManager").Self,
                eventManager = Add(new ServiceMo("EventManager"), "EventManager").Self,
                fileManager = Add(new ServiceMo("FileManager"), "FileManager").Self,
                storageResourceManager = Add(new ServiceMo("StorageResourceManager"), "StorageResourceManager").Self,
                ovfManager = Add(new ServiceMo("OvfManager"), "OvfManager").Self,
                perfManager = Add(new PerformanceManagerMo
                {
                    perfCounter = new[] { "cpu.usage", "mem.usage", "net.usage", "disk.usage" }.Select((n, i) => new PerfCounterInfo
                    {
                        key = i + 1,
                        groupInfo = new ElementDescription { key = n.Split('.')[0] },
                        nameInfo = new ElementDescription { key = n.Split('.')[1] },
                        rollupType = PerfSummaryType.average
                    }).ToArray(),
                    historicalInterval = new[]
                    {
                        new PerfInterval { key = 1, samplingPeriod = 300, name = "Past day", length = 86400, enabled = true },
                        new PerfInterval { key = 2, samplingPeriod = 1800, name = "Past week", length = 604800, enabled = true },
                        new PerfInterval { key = 3, samplingPeriod = 7200, name = "Past month", length = 2592000, enabled = true },
                        new PerfInterval { key = 4, samplingPeriod = 86400, name = "Past year", length = 31536000, enabled = true }
                    }
                }, "PerfMgr").Self
            };
        }

        #region building the inventory

        public ManagedObjectReference RootFolder
        {
            get { return root.Self; }
        }

        public ManagedObjectReference AddDatacenter(string name)
        {
            lock (Sync)
            {
                var datacenter = Add(new DatacenterMo { name = name, parent = root.Self }, "datacenter-");
                datacenter.vmFolder = AddChildFolder(datacenter.Self, "vm", "group-v");
                datacenter.hostFolder = AddChildFolder(datacenter.Self, "host", "group-h");
                datacenter.datastoreFolder = AddChildFolder(datacenter.Self, "datastore", "group-s");
                datacenter.networkFolder = AddChildFolder(datacenter.Self, "network", "group-n");
                root.Children.Add(datacenter.Self);
                return datacenter.Self;
            }
        }

        public ManagedObjectReference AddCluster(ManagedObjectReference datacenter, string name, bool drsEnabled, bool haEnabled)
        {
            lock (Sync)
            {
                var cluster = new ClusterMo
                {
                    name = name,
                    configuration = new ClusterConfigInfo
                    {
                        dasConfig = new ClusterDasConfigInfo { enabled = haEnabled },
                        drsConfig = new ClusterDrsConfigInfo { enabled = drsEnabled }
                    }
                };
                return AddComputeResource(datacenter, cluster, "domain-c").Self;
            }
        }

        /// <summary>
        /// Adds a host to a cluster, or, given a datacenter, as a standalone compute resource of its own.
        /// </summary>
        public ManagedObjectReference AddHost(ManagedObjectReference clusterOrDatacenter, string name, short cpuPackages, long memoryBytes)
        {
            lock (Sync)
            {
                ComputeResourceMo computeResource;
                if (clusterOrDatacenter.type == "Datacenter")
                {
                    computeResource = AddComputeResource(clusterOrDatacenter, new ComputeResourceMo { name = name }, "domain-s");
                }
                else
                {
                    computeResource = Get<ComputeResourceMo>(clusterOrDatacenter);
                }
                // The CPU layout is fixed at four cores and eight threads per package at 2.4 GHz,
                // so 2 packages give 8 cores and 16 threads. A real host reports its own hardware.
                var host = Add(new HostMo
                {
                    name = name,
                    parent = computeResource.Self,
                    runtime = new HostRuntimeInfo { connectionState = HostSystemConnectionState.connected },
                    hardware = new HostHardwareInfo
                    {
                        memorySize = memoryBytes,
                        systemInfo = new HostSystemInfo { uuid = Guid.NewGuid().ToString(), vendor = "Generic", model = "Server" },
                        cpuInfo = new HostCpuInfo { numCpuPackages = cpuPackages, numCpuCores = (short)(cpuPackages * 4), numCpuThreads = (short)(cpuPackages * 8), hz = 2400000000 }
                    },
                    capability = new HostCapability { tpmSupported = false }
                }, "host-");
                computeResource.Hosts.Add(host.Self);
                return host.Self;
            }
        }

        public void SetHostState(ManagedObjectReference host, HostSystemConnectionState connectionState, bool inMaintenanceMode)
        {
            lock (Sync)
            {
                var hostMo = Get<HostMo>(host);
                hostMo.runtime.connectionState = connectionState;
                hostMo.runtime.inMaintenanceMode = inMaintenanceMode;
            }
        }

        public ManagedObjectReference AddResourcePool(ManagedObjectReference parentPoolOrComputeResource, string name)
        {
            lock (Sync)
            {
                var parentPool = parentPoolOrComputeResource.type == "ResourcePool"
                    ? Get<ResourcePoolMo>(parentPoolOrComputeResource)
                    : Get<ResourcePoolMo>(Get<ComputeResourceMo>(parentPoolOrComputeResource).resourcePool);
                var pool = Add(new ResourcePoolMo { name = name, parent = parentPool.Self, owner = parentPool.owner }, "resgroup-");
                parentPool.Pools.Add(pool.Self);
                return pool.Self;
            }
        }

        /// <summary>Adds a datastore of the datacenter, mounted on the given hosts.</summary>
        public ManagedObjectReference AddDatastore(ManagedObjectReference datacenter, string name, string type, long capacityBytes, long usedBytes, params ManagedObjectReference[] hosts)
        {
            lock (Sync)
            {
                var datacenterMo = Get<DatacenterMo>(datacenter);
                var datastore = Add(new DatastoreMo { name = name, parent = datacenterMo.datastoreFolder, DsType = type, Capacity = capacityBytes, BaseUsed = usedBytes }, "datastore-");
                datastore.Url = string.Format(CultureInfo.InvariantCulture, "ds:///vmfs/volumes/{0}/", datastore.Self.Value);
                datastore.browser = Add(new DatastoreBrowserMo { Datastore = datastore.Self }, "datastoreBrowser-").Self;
                Get<FolderMo>(datacenterMo.datastoreFolder).Children.Add(datastore.Self);
                datacenterMo.Datastores.Add(datastore.Self);
                foreach (var host in hosts)
                {
                    datastore.Hosts.Add(host);
                    Get<HostMo>(host).Datastores.Add(datastore.Self);
                }
                return datastore.Self;
            }
        }

        /// <summary>Marks a datastore as an NFS export of a storage filer (server and exported path).</summary>
        public void SetNfsExport(ManagedObjectReference datastore, string remoteHost, string remotePath)
        {
            lock (Sync)
            {
                var datastoreMo = Get<DatastoreMo>(datastore);
                datastoreMo.NfsRemoteHost = remoteHost;
                datastoreMo.NfsRemotePath = remotePath;
            }
        }

        /// <summary>Groups datastores of a datacenter into a datastore cluster (storage pod).</summary>
        public ManagedObjectReference AddStoragePod(ManagedObjectReference datacenter, string name, bool sdrsEnabled, params ManagedObjectReference[] datastores)
        {
            lock (Sync)
            {
                var datacenterMo = Get<DatacenterMo>(datacenter);
                var pod = Add(new StoragePodMo
                {
                    name = name,
                    parent = datacenterMo.datastoreFolder,
                    podStorageDrsEntry = new PodStorageDrsEntry
                    {
                        storageDrsConfig = new StorageDrsConfigInfo
                        {
                            podConfig = new StorageDrsPodConfigInfo { enabled = sdrsEnabled, defaultVmBehavior = "automated" },
                            vmConfig = new StorageDrsVmConfigInfo[0]
                        }
                    }
                }, "group-p");
                var folder = Get<FolderMo>(datacenterMo.datastoreFolder);
                folder.Children.Add(pod.Self);
                foreach (var datastore in datastores)
                {
                    folder.Children.Remove(datastore);
                    pod.Children.Add(datastore);
                    Get<DatastoreMo>(datastore).parent = pod.Self;
                }
                return pod.Self;
            }
        }

        public ManagedObjectReference AddNetwork(ManagedObjectReference datacenter, string name, params ManagedObjectReference[] hosts)
        {
            lock (Sync)
            {
                return AddNetworkMo(datacenter, new NetworkMo { name = name }, "network-", hosts).Self;
            }
        }

        public ManagedObjectReference AddDistributedPortgroup(ManagedObjectReference datacenter, string switchName, string name, params ManagedObjectReference[] hosts)
        {
            lock (Sync)
            {
                var portgroup = AddNetworkMo(datacenter, new DistributedVirtualPortgroupMo { name = name, SwitchName = switchName, SwitchUuid = Guid.NewGuid().ToString() }, "dvportgroup-", hosts);
                ((DistributedVirtualPortgroupMo)portgroup).key = portgroup.Self.Value;
                return portgroup.Self;
            }
        }

        /// <summary>
        /// Adds a powered-off machine (or template) with one disk on the datastore and one network
        /// adapter per network, in the folder (a path under the datacenter's vm folder).
        /// </summary>
        public ManagedObjectReference AddVirtualMachine(ManagedObjectReference host, string folderPath, string name, int cpus, int memoryMB,
            ManagedObjectReference datastore, long diskCapacityKB, bool isTemplate, string guestId, params ManagedObjectReference[] networks)
        {
            lock (Sync)
            {
                var hostMo = Get<HostMo>(host);
                var computeResource = Get<ComputeResourceMo>(hostMo.parent);
                var folder = Get<FolderMo>(FolderOfPath(DatacenterOf(hostMo).vmFolder, folderPath));
                var datastoreName = Get<DatastoreMo>(datastore).name;
                var spec = new VirtualMachineConfigSpec
                {
                    name = name,
                    guestId = guestId,
                    numCPUs = cpus,
                    numCPUsSpecified = true,
                    memoryMB = memoryMB,
                    memoryMBSpecified = true,
                    files = new VirtualMachineFileInfo { vmPathName = "[" + datastoreName + "]" },
                    deviceChange = new[]
                    {
                        new VirtualDeviceConfigSpec { operation = VirtualDeviceConfigSpecOperation.add, device = new VirtualLsiLogicController { key = -100, busNumber = 0 } },
                        new VirtualDeviceConfigSpec
                        {
                            operation = VirtualDeviceConfigSpecOperation.add,
                            fileOperation = VirtualDeviceConfigSpecFileOperation.create,
                            fileOperationSpecified = true,
                            device = new VirtualDisk
                            {
                                key = -101, controllerKey = -100, unitNumber = 0, capacityInKB = diskCapacityKB,
                                backing = new VirtualDiskFlatVer2BackingInfo { fileName = "[" + datastoreName + "]", diskMode = "persistent" }
                            }
                        }
                    }.Concat(networks.Select((n, i) => new VirtualDeviceConfigSpec
                    {
                        operation = VirtualDeviceConfigSpecOperation.add,
                        device = new VirtualE1000
                        {
                            key = -200 - i,
                            backing = new VirtualEthernetCardNetworkBackingInfo { deviceName = Get<NetworkMo>(n).name, network = n },
                            connectable = new VirtualDeviceConnectInfo { startConnected = true, connected = true, allowGuestControl = true }
                        }
                    })).ToArray()
                };
                var vm = CreateVm(folder, Get<ResourcePoolMo>(computeResource.resourcePool), hostMo, spec);
                vm.config.template = isTemplate;
                vm.ToolsInstalled = true;
                vm.guest.toolsStatus = VirtualMachineToolsStatus.toolsNotRunning;
                return vm.Self;
            }
        }

        public void AddSnapshot(ManagedObjectReference vm, int id, string name)
        {
            lock (Sync)
            {
                var vmMo = Get<VirtualMachineMo>(vm);
                var snapshot = new VirtualMachineSnapshotTree
                {
                    snapshot = Add(new ServiceMo("VirtualMachineSnapshot"), "snapshot-").Self,
                    vm = vm, id = id, name = name, createTime = DateTime.UtcNow, childSnapshotList = new VirtualMachineSnapshotTree[0]
                };
                var roots = vmMo.snapshot == null ? new List<VirtualMachineSnapshotTree>() : vmMo.snapshot.rootSnapshotList.ToList();
                roots.Add(snapshot);
                vmMo.snapshot = new VirtualMachineSnapshotInfo { currentSnapshot = snapshot.snapshot, rootSnapshotList = roots.ToArray() };
            }
        }

        /// <summary>Takes a machine out of the inventory; its files (the .vmx and its disks) stay on the datastore.</summary>
        public void UnregisterVirtualMachine(ManagedObjectReference vm)
        {
            lock (Sync)
            {
                var vmMo = Get<VirtualMachineMo>(vm);
                Get<FolderMo>(vmMo.parent).Children.Remove(vmMo.Self);
                Get<ResourcePoolMo>(vmMo.resourcePool).Vms.Remove(vmMo.Self);
                Get<HostMo>(vmMo.runtime.host).Vms.Remove(vmMo.Self);
                Remove(vmMo);
            }
        }

        public void AddCustomizationSpec(string name, string type, CustomizationSpec spec)
        {
            lock (Sync)
            {
                CustomizationSpecs[name] = new CustomizationSpecItem
                {
                    info = new CustomizationSpecInfo { name = name, type = type, description = string.Empty },
                    spec = spec
                };
            }
        }

        /// <summary>Puts a file (e.g. an ISO image) on a datastore; the path is relative to its root.</summary>
        public void AddFile(ManagedObjectReference datastore, string path, long size)
        {
            lock (Sync)
            {
                PutFile(Get<DatastoreMo>(datastore), path, new DatastoreFile { Size = size });
            }
        }

        /// <summary>Records a performance sample of a machine for a counter such as "cpu.usage.average".</summary>
        public void AddPerformanceSample(ManagedObjectReference entity, string counterName, int intervalSeconds, DateTime timestamp, long value)
        {
            lock (Sync)
            {
                PerfSamples.Add(new PerfSample { Entity = entity.Value, Counter = counterName, Interval = intervalSeconds, Timestamp = timestamp, Value = value });
            }
        }

        #endregion

        #region reading the inventory (for checks)

        /// <summary>Finds an entity of the given type by name.</summary>
        public ManagedObjectReference FindByName(string type, string name)
        {
            lock (Sync)
            {
                return objects.Values.OfType<EntityMo>().Where(e => IsA(e.Type, type) && e.name == name).Select(e => Copy(e.Self)).FirstOrDefault();
            }
        }

        /// <summary>Reads a property path of an object, as the property collector would serve it.</summary>
        public object GetProperty(ManagedObjectReference obj, string path)
        {
            lock (Sync)
            {
                return Copy(Resolve(GetMo(obj), path));
            }
        }

        public bool FileExists(ManagedObjectReference datastore, string path)
        {
            lock (Sync)
            {
                return Get<DatastoreMo>(datastore).Files.ContainsKey(path);
            }
        }

        #endregion

        #region object table

        private T Add<T>(T mo, string prefix) where T : Mo
        {
            var id = prefix.EndsWith("-", StringComparison.Ordinal) || prefix.StartsWith("group-", StringComparison.Ordinal) || prefix.StartsWith("domain-", StringComparison.Ordinal)
                ? prefix + nextId++.ToString(CultureInfo.InvariantCulture)
                : prefix;
            mo.Self = new ManagedObjectReference { type = mo.Type, Value = id };
            mo.Inv = this;
            objects[id] = mo;
            return mo;
        }

        private ManagedObjectReference AddChildFolder(ManagedObjectReference parent, string name, string prefix)
        {
            return Add(new FolderMo { name = name, parent = parent }, prefix).Self;
        }

        private ComputeResourceMo AddComputeResource(ManagedObjectReference datacenter, ComputeResourceMo computeResource, string prefix)
        {
            var datacenterMo = Get<DatacenterMo>(datacenter);
            computeResource.parent = datacenterMo.hostFolder;
            Add(computeResource, prefix);
            var pool = Add(new ResourcePoolMo { name = "Resources", parent = computeResource.Self, owner = computeResource.Self }, "resgroup-");
            computeResource.resourcePool = pool.Self;
            computeResource.environmentBrowser = Add(new EnvironmentBrowserMo { ComputeResource = computeResource.Self }, "envbrowser-").Self;
            Get<FolderMo>(datacenterMo.hostFolder).Children.Add(computeResource.Self);
            return computeResource;
        }

        private NetworkMo AddNetworkMo(ManagedObjectReference datacenter, NetworkMo network, string prefix, ManagedObjectReference[] hosts)
        {
            var datacenterMo = Get<DatacenterMo>(datacenter);
            network.parent = datacenterMo.networkFolder;
            Add(network, prefix);
            Get<FolderMo>(datacenterMo.networkFolder).Children.Add(network.Self);
            datacenterMo.Networks.Add(network.Self);
            foreach (var host in hosts)
            {
                network.Hosts.Add(host);
                Get<HostMo>(host).Networks.Add(network.Self);
            }
            return network;
        }

        internal Mo GetMo(ManagedObjectReference moRef)
        {
            Mo mo;
            if (moRef == null || moRef.Value == null || !objects.TryGetValue(moRef.Value, out mo))
            {
                throw Fault(new ManagedObjectNotFound { obj = moRef }, "The object has already been deleted or has not been completely created");
            }
            return mo;
        }

        internal T Get<T>(ManagedObjectReference moRef) where T : Mo
        {
            var mo = GetMo(moRef) as T;
            if (mo == null)
            {
                throw Fault(new InvalidArgument { invalidProperty = "_this" }, string.Format(CultureInfo.InvariantCulture, "{0} is not a {1}", moRef, typeof(T).Name));
            }
            return mo;
        }

        internal IEnumerable<T> All<T>() where T : Mo
        {
            return objects.Values.OfType<T>();
        }

        private void Remove(Mo mo)
        {
            objects.Remove(mo.Self.Value);
        }

        /// <summary>
        /// Every entity chain here stops at ManagedEntity, so IsA gives false when an entity is
        /// tested against ManagedObject or ExtensibleManagedObject. In vSphere every entity derives
        /// from both. Only HostDatastoreBrowser reaches ManagedObject.
        /// </summary>
        private static readonly Dictionary<string, string> SuperTypes = new Dictionary<string, string>
        {
            { "Folder", "ManagedEntity" },
            { "StoragePod", "Folder" },
            { "Datacenter", "ManagedEntity" },
            { "ComputeResource", "ManagedEntity" },
            { "ClusterComputeResource", "ComputeResource" },
            { "HostSystem", "ManagedEntity" },
            { "ResourcePool", "ManagedEntity" },
            { "VirtualApp", "ResourcePool" },
            { "VirtualMachine", "ManagedEntity" },
            { "Datastore", "ManagedEntity" },
            { "Network", "ManagedEntity" },
            { "DistributedVirtualPortgroup", "Network" },
            { "OpaqueNetwork", "Network" },
            { "HostDatastoreBrowser", "ManagedObject" },
        };

        internal static bool IsA(string type, string wanted)
        {
            for (var current = type; current != null; )
            {
                if (current == wanted)
                {
                    return true;
                }
                SuperTypes.TryGetValue(current, out current);
            }
            return false;
        }

        #endregion

        #region property values

        /// <summary>
        /// Walks a dotted property path through public members; a null on the way gives null (the
        /// property is not set), an unknown name is an InvalidProperty fault.
        /// </summary>
        internal object Resolve(object target, string path)
        {
            object current = target;
            foreach (var part in path.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }
                var type = current.GetType();
                var field = type.GetField(part, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    current = field.GetValue(current);
                    continue;
                }
                var property = type.GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                {
                    // An unknown name raises InvalidArgument here, with "InvalidProperty" only in
                    // the message. vCenter's property collector raises an InvalidProperty fault.
                    throw Fault(new InvalidArgument { invalidProperty = path }, string.Format(CultureInfo.InvariantCulture, "InvalidProperty: {0}", path));
                }
                current = property.GetValue(current, null);
            }
            return current;
        }

        private static IEnumerable<string> AllPropertyNames(Mo mo)
        {
            var type = mo.GetType();
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name)
                .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => p.Name));
        }

        /// <summary>A deep copy, as a value that crossed the wire would be.</summary>
        internal static T Copy<T>(T value)
        {
            return (T)CopyObject(value);
        }

        private static object CopyObject(object value)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is DateTime || value is XmlNode)
            {
                return value;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyObject(copy.GetValue(i)), i);
                }
                return copy;
            }
            var clone = CloneMethod.Invoke(value, null);
            foreach (var field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                field.SetValue(clone, CopyObject(field.GetValue(value)));
            }
            return clone;
        }

        #endregion

        #region faults

        /// <summary>
        /// A fault as the SOAP proxy raises it: a SoapException whose detail holds an element named
        /// after the fault type plus "Fault".
        /// </summary>
        internal static SoapException Fault(MethodFault fault, string message)
        {
            var document = new XmlDocument();
            var detail = document.CreateElement("detail");
            var faultElement = document.CreateElement(fault.GetType().Name + "Fault");
            detail.AppendChild(faultElement);
            var duplicate = fault as DuplicateName;
            if (duplicate != null)
            {
                var nameElement = document.CreateElement("name");
                nameElement.InnerText = duplicate.name;
                faultElement.AppendChild(nameElement);
                var objectElement = document.CreateElement("object");
                objectElement.SetAttribute("type", duplicate.@object.type);
                objectElement.AppendChild(document.CreateTextNode(duplicate.@object.Value));
                faultElement.AppendChild(objectElement);
            }
            var exception = new SoapException(message, SoapException.ServerFaultCode, string.Empty, detail);
            exception.Data["fault"] = fault;
            return exception;
        }

        internal static MethodFault FaultOf(Exception exception)
        {
            var fault = exception.Data["fault"] as MethodFault;
            return fault ?? new MethodFault();
        }

        #endregion

        #region property collector

        internal ObjectContent[] RetrieveProperties(PropertyFilterSpec[] specSet)
        {
            var result = new List<ObjectContent>();
            foreach (var spec in specSet)
            {
                var named = new Dictionary<string, TraversalSpec>();
                foreach (var objectSpec in spec.objectSet)
                {
                    CollectNamedSpecs(objectSpec.selectSet, named);
                }
                var found = new List<Mo>();
                var seen = new HashSet<string>();
                var visited = new HashSet<string>();
                foreach (var objectSpec in spec.objectSet)
                {
                    Visit(GetMo(objectSpec.obj), objectSpec.skip, objectSpec.selectSet, named, found, seen, visited);
                }
                foreach (var mo in found)
                {
                    var properties = new List<DynamicProperty>();
                    var matched = false;
                    foreach (var propertySpec in spec.propSet)
                    {
                        if (!IsA(mo.Type, propertySpec.type))
                        {
                            continue;
                        }
                        matched = true;
                        var paths = propertySpec.all || propertySpec.pathSet == null ? AllPropertyNames(mo) : propertySpec.pathSet;
                        foreach (var path in paths)
                        {
                            var value = Resolve(mo, path);
                            if (value != null && properties.All(p => p.name != path))
                            {
                                properties.Add(new DynamicProperty { name = path, val = Copy(value) });
                            }
                        }
                    }
                    if (matched)
                    {
                        result.Add(new ObjectContent { obj = Copy(mo.Self), propSet = properties.ToArray() });
                    }
                }
            }
            return result.ToArray();
        }

        private static void CollectNamedSpecs(SelectionSpec[] selectSet, Dictionary<string, TraversalSpec> named)
        {
            if (selectSet == null)
            {
                return;
            }
            foreach (var traversalSpec in selectSet.OfType<TraversalSpec>())
            {
                if (traversalSpec.name != null && !named.ContainsKey(traversalSpec.name))
                {
                    named[traversalSpec.name] = traversalSpec;
                    CollectNamedSpecs(traversalSpec.selectSet, named);
                }
                else if (traversalSpec.name == null)
                {
                    CollectNamedSpecs(traversalSpec.selectSet, named);
                }
            }
        }

        private void Visit(Mo mo, bool skip, SelectionSpec[] selectSet, Dictionary<string, TraversalSpec> named, List<Mo> found, HashSet<string> seen, HashSet<string> visited)
        {
            if (!skip && seen.Add(mo.Self.Value))
            {
                found.Add(mo);
            }
            if (selectSet == null)
            {
                return;
            }
            foreach (var selection in selectSet)
            {
                var traversalSpec = selection as TraversalSpec;
                if (traversalSpec == null && selection.name != null)
                {
                    named.TryGetValue(selection.name, out traversalSpec);
                }
                if (traversalSpec == null || !IsA(mo.Type, traversalSpec.type))
                {
                    continue;
                }
                if (!visited.Add(mo.Self.Value + "#" + RuntimeHelpers.GetHashCode(traversalSpec)))
                {
                    continue;
                }
                var value = Resolve(mo, traversalSpec.path);
                var children = value as ManagedObjectReference[] ?? (value is ManagedObjectReference ? new[] { (ManagedObjectReference)value } : new ManagedObjectReference[0]);
                foreach (var child in children)
                {
                    Mo childMo;
                    if (objects.TryGetValue(child.Value, out childMo))
                    {
                        Visit(childMo, traversalSpec.skip, traversalSpec.selectSet, named, found, seen, visited);
                    }
                }
            }
        }

        #endregion

        #region search index

        private IEnumerable<EntityMo> InventoryChildren(Mo mo)
        {
            var folder = mo as FolderMo;
            if (folder != null)
            {
                return folder.Children.Select(c => (EntityMo)objects[c.Value]);
            }
            var datacenter = mo as DatacenterMo;
            if (datacenter != null)
            {
                return new[] { datacenter.vmFolder, datacenter.hostFolder, datacenter.datastoreFolder, datacenter.networkFolder }.Select(c => (EntityMo)objects[c.Value]);
            }
            var computeResource = mo as ComputeResourceMo;
            if (computeResource != null)
            {
                return computeResource.Hosts.Concat(new[] { computeResource.resourcePool }).Select(c => (EntityMo)objects[c.Value]);
            }
            var pool = mo as ResourcePoolMo;
            if (pool != null)
            {
                return pool.Pools.Select(c => (EntityMo)objects[c.Value]);
            }
            return new EntityMo[0];
        }

        internal ManagedObjectReference FindByInventoryPath(string inventoryPath)
        {
            Mo current = root;
            foreach (var part in inventoryPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = InventoryChildren(current).FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return Copy(current.Self);
        }

        internal ManagedObjectReference FindChild(ManagedObjectReference entity, string name)
        {
            var child = InventoryChildren(GetMo(entity)).FirstOrDefault(c => c.name == name);
            return child == null ? null : Copy(child.Self);
        }

        internal ManagedObjectReference FindByUuid(string uuid, bool vmSearch, bool instanceUuid)
        {
            if (vmSearch)
            {
                var vm = All<VirtualMachineMo>().FirstOrDefault(v => string.Equals(instanceUuid ? v.config.instanceUuid : v.config.uuid, uuid, StringComparison.OrdinalIgnoreCase));
                return vm == null ? null : Copy(vm.Self);
            }
            var host = All<HostMo>().FirstOrDefault(h => string.Equals(h.hardware.systemInfo.uuid, uuid, StringComparison.OrdinalIgnoreCase));
            return host == null ? null : Copy(host.Self);
        }

        #endregion

        #region helpers

        internal DatacenterMo DatacenterOf(EntityMo entity)
        {
            Mo current = entity;
            while (current != null && !(current is DatacenterMo))
            {
                current = ((EntityMo)current).parent == null ? null : objects[((EntityMo)current).parent.Value];
            }
            return (DatacenterMo)current;
        }

        private ManagedObjectReference FolderOfPath(ManagedObjectReference folder, string path)
        {
            foreach (var part in (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                folder = FindChild(folder, part) ?? CreateFolder(folder, part);
            }
            return folder;
        }

        internal ManagedObjectReference CreateFolder(ManagedObjectReference parent, string name)
        {
            var parentFolder = Get<FolderMo>(parent);
            var existing = parentFolder.Children.Select(c => (EntityMo)objects[c.Value]).FirstOrDefault(c => c.name == name);
            if (existing != null)
            {
                throw Fault(new DuplicateName { name = name, @object = existing.Self }, string.Format(CultureInfo.InvariantCulture, "The name '{0}' already exists.", name));
            }
            var folder = Add(new FolderMo { name = name, parent = parent }, parent.Value.StartsWith("group-v", StringComparison.Ordinal) ? "group-v" : "group-");
            parentFolder.Children.Add(folder.Self);
            return Copy(folder.Self);
        }

        internal DatastoreMo DatastoreByName(string name)
        {
            return All<DatastoreMo>().FirstOrDefault(d => d.name == name);
        }

        internal DatastoreMo DatastoreOfPath(string datastorePath)
        {
            string relative;
            return SplitDatastorePath(datastorePath, out relative);
        }

        /// <summary>Splits "[name] folder/file" into the datastore and the relative path.</summary>
        internal DatastoreMo SplitDatastorePath(string datastorePath, out string relative)
        {
            relative = null;
            if (string.IsNullOrEmpty(datastorePath))
            {
                return null;
            }
            var match = Regex.Match(datastorePath, @"^\s*\[([^\]]*)\]\s*(.*)$");
            if (!match.Success)
            {
                return null;
            }
            relative = match.Groups[2].Value;
            return DatastoreByName(match.Groups[1].Value);
        }

        internal ManagedObjectReference NetworkOfBacking(VirtualDeviceBackingInfo backing)
        {
            var standard = backing as VirtualEthernetCardNetworkBackingInfo;
            if (standard != null)
            {
                return standard.network;
            }
            var distributed = backing as VirtualEthernetCardDistributedVirtualPortBackingInfo;
            if (distributed != null && distributed.port != null)
            {
                var portgroup = All<DistributedVirtualPortgroupMo>().FirstOrDefault(p => p.key == distributed.port.portgroupKey);
                return portgroup == null ? null : portgroup.Self;
            }
            return null;
        }

        private static void PutFile(DatastoreMo datastore, string path, DatastoreFile file)
        {
            var folder = path.Contains("/") ? path.Substring(0, path.LastIndexOf('/') + 1) : null;
            if (folder != null && !datastore.Files.ContainsKey(folder))
            {
                datastore.Files[folder] = new DatastoreFile();
            }
            datastore.Files[path] = file;
        }

        /// <summary>
        /// The first free key of the device's range in the machine, as vCenter numbers them: IDE
        /// controllers from 200, SCSI controllers from 1000, disks from 2000, CD drives from 3000,
        /// network adapters from 4000, other devices from 100.
        /// </summary>
        private static int NewKey(VirtualDevice device, IEnumerable<VirtualDevice> taken)
        {
            var key = device is VirtualIDEController ? 200 : device is VirtualSCSIController ? 1000 : device is VirtualDisk ? 2000
                : device is VirtualCdrom ? 3000 : device is VirtualEthernetCard ? 4000 : 100;
            while (taken.Any(d => d.key == key))
            {
                key++;
            }
            return key;
        }

        private string NewMacAddress()
        {
            return string.Format(CultureInfo.InvariantCulture, "00:50:56:{0:x2}:{1:x2}:{2:x2}", random.Next(256), random.Next(256), random.Next(256));
        }

        private void RaiseEvent<T>(VirtualMachineMo vm, string message) where T : Event, new()
        {
            // Every event is recorded with the fixed user "root" and always names a machine. Key
            // and chainId are both the event's position, counted from 1, so the third event gets 3
            // for each.
            events.Add(new T
            {
                key = events.Count + 1,
                chainId = events.Count + 1,
                createdTime = DateTime.UtcNow,
                userName = "root",
                vm = new VmEventArgument { name = vm.name, vm = vm.Self },
                fullFormattedMessage = message
            });
        }

        /// <summary>
        /// This filters only by the machine an event names and by the event type's name. It ignores
        /// the filter's time range, user, category and recursion option. vCenter applies all of
        /// these, and with recursion it also matches events of child entities.
        /// </summary>
        internal Event[] QueryEvents(EventFilterSpec filter)
        {
            IEnumerable<Event> result = events;
            if (filter.entity != null && filter.entity.entity != null)
            {
                result = result.Where(e => e.vm != null && e.vm.vm.Value == filter.entity.entity.Value);
            }
            if (filter.type != null && filter.type.Length > 0)
            {
                result = result.Where(e => filter.type.Contains(e.GetType().Name));
            }
            return Copy(result.ToArray());
        }

        internal bool CheckLogin(string userName, string password)
        {
            string expected;
            return userName != null && users.TryGetValue(userName, out expected) && expected == password;
        }

        #endregion
    }
}
