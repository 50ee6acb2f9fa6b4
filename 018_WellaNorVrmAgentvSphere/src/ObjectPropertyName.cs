/*
 * Maps each kind of vSphere managed object to the property path strings requested for it, with one
 * nested static class per kind. A path is either a top-level property such as name or a dotted
 * path such as summary.freeSpace, which selects one nested value inside a data property instead of
 * the whole object. Several constants share the same string, so editing one may leave its twin
 * unchanged.
 */
using WellaNor.Common;
using ManagedObjectReference = EvteTo.vSphere.ManagedObjectReference;
using ObjectContent = EvteTo.vSphere.ObjectContent;
using ObjectSpec = EvteTo.vSphere.ObjectSpec;
using PropertyFilterSpec = EvteTo.vSphere.PropertyFilterSpec;
using PropertySpec = EvteTo.vSphere.PropertySpec;
using SelectionSpec = EvteTo.vSphere.SelectionSpec;
using TraversalSpec = EvteTo.vSphere.TraversalSpec;

namespace WellaNor.Vrm.Agent.vSphere
{
	internal static class ObjectPropertyName
	{
		internal static class ComputeResource
		{
			public const string Name = "name";
			public const string DataStore = "datastore";
			public const string Host = "host";
			public const string Network = "network";
			public const string OverallStatus = "overallStatus";
			public const string ResourcePool = "resourcePool";
			public const string EnvironmentBrowser = "environmentBrowser";
			public const string Configuration = "configuration";
			public const string ConfigurationEx = "configurationEx";
		}

		internal static class CustomizationSpec
		{
			public const string Specifications = "info";
		}

		internal static class DataCenter
		{
			public const string DataStore = "datastore";
			public const string HostFolder = "hostFolder";
			public const string Name = "name";
			public const string Network = "network";
			public const string VirtualMachineFolder = "vmFolder";
		}

		internal static class DataStore
		{
			/// <summary>
			/// Free and Size (summary.freeSpace and summary.capacity) are reported in bytes.
			/// </summary>
			public const string Free = "summary.freeSpace";
			public const string MultipleHostAccess = "summary.multipleHostAccess";
			public const string Name = "summary.name";
			public const string OverallStatus = "overallStatus";
			/// <summary>
			/// Identity and Path both read summary.url, so either one returns the same datastore
			/// URL.
			/// </summary>
			public const string Identity = "summary.url";
			public const string Path = "summary.url";
			public const string Size = "summary.capacity";
			public const string Type = "summary.type";
			public const string Browser = "browser";
			public const string Info = "info";

			// 'accessible' should stay in the 'summary' property, but since it shares its container with all the
			// other properties under summary, all properties under 'summary' need to be escaped
			public const string Accessible = "summary.accessible";
		}

		internal static class DataStoreBrowser
		{
			public const string PathSet = "info";
		}

		internal static class DatastoreCluster
		{
			/// <summary>
			/// The cluster name, size and free space reuse the datastore summary paths, so editing
			/// those DataStore constants changes these too.
			/// </summary>
			public const string Name = DataStore.Name;
			public const string Size = DataStore.Size;
			public const string Free = DataStore.Free;
			/// <summary>
			/// This path and the next two reach into the storage DRS configuration of the cluster's
			/// pod entry.
			/// </summary>
			public const string IsSDRSEnabled = "podStorageDrsEntry.storageDrsConfig.podConfig.enabled";
			public const string VmConfig = "podStorageDrsEntry.storageDrsConfig.vmConfig";
			public const string DefaultVmBehavior = "podStorageDrsEntry.storageDrsConfig.podConfig.defaultVmBehavior";
		}

		internal static class DistributedVirtualPortGroup
		{
			public const string DistributedVirtualSwitch = "config.distributedVirtualSwitch";
		}

		internal static class DistributedVirtualSwitch
		{
			public const string Identity = "uuid";
			public const string Name = "name";
		}

		internal static class Folder
		{
			public const string ChildEntity = "childEntity";
			public const string Name = "name";
			public const string Parent = "parent";
		}

		internal static class HostSystem
		{
			public const string ConnectionState = "runtime.connectionState";
			public const string DataStore = "datastore";
			/// <summary>
			/// Identity and Uuid both read hardware.systemInfo.uuid.
			/// </summary>
			public const string Identity = "hardware.systemInfo.uuid";
			public const string InMaintenanceMode = "runtime.inMaintenanceMode";
			/// <summary>
			/// Memory is the host's physical memory in bytes, while MemoryUsedMB is in megabytes,
			/// so convert one before comparing them.
			/// </summary>
			public const string Memory = "hardware.memorySize";
			public const string MemoryUsedMB = "summary.quickStats.overallMemoryUsage";
			public const string Name = "name";
			public const string Network = "network";
			public const string NumberOfCores = "hardware.cpuInfo.numCpuCores";
			public const string NumberOfSockets = "hardware.cpuInfo.numCpuPackages";
			public const string OverallStatus = "overallStatus";
			public const string Parent = "parent";
			public const string VirtualMachine = "vm";
			public const string Uuid = "hardware.systemInfo.uuid";
			public const string IsCluster = "isCluster";

			public const string RecentTask = "recentTask";
		}

		internal static class Network
		{
			public const string Name = "name";
		}

		internal static class ResourcePool
		{
			public const string resourcePool = "resourcePool";
			public const string childConfiguration = "childConfiguration";
			public const string Name = "name";
			public const string VirtualMachine = "vm";
		}

		internal static class Task
		{
			public const string Info = "info";
			/// <summary>
			/// State and Error are sub-paths of Info, for fetching just the task state or its
			/// fault.
			/// </summary>
			public const string State = "info.state";
			public const string Error = "info.error";
		}

		internal static class VirtualMachine
		{
			public const string Network = "network";
			/// <summary>
			/// BiosGuid reads config.uuid, the BIOS UUID, whereas Identity reads
			/// config.instanceUuid; these are separate values for the same machine.
			/// </summary>
			public const string BiosGuid = "config.uuid";
			/// <summary>
			/// availableField lists the custom field definitions and customValue holds the values
			/// keyed by field key, so resolving a value by field name needs both.
			/// </summary>
			public const string CustomPropertyNames = "availableField";
			public const string CustomPropertyValues = "customValue";
			public const string Description = "config.annotation";
			/// <summary>
			/// The guest host name comes from the guest's own report, alongside ToolsStatus and
			/// IPAddress under guest.
			/// </summary>
			public const string Endpoint = "guest.hostName";
			public const string Files = "config.files";
			public const string GuestOSIdentifier = "config.guestId";
			public const string GuestOSName = "config.guestFullName";
			public const string Hardware = "config.hardware";
			public const string HardwareVersion = "config.version";
			public const string Identity = "config.instanceUuid";
			public const string IsTemplate = "config.template";
			public const string MachineState = "runtime.powerState";
			/// <summary>
			/// Yields the key of the extension that manages the machine, if there is one.
			/// </summary>
			public const string ManagedByExtension = "summary.config.managedBy.extensionKey";
			public const string Name = "name";
			/// <summary>
			/// runtime.host yields a reference to the host the machine runs on, not an identity
			/// string.
			/// </summary>
			public const string ParentIdentity = "runtime.host";
			public const string ConfigInfo = "config";
			public const string ToolsStatus = "guest.toolsStatus";
			public const string IPAddress = "guest.ipAddress";
		}
	}
}
