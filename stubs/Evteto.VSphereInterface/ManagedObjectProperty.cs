// Stand-in for the vendor's vSphere wrapper library (Evteto.VSphereInterface): managed object
// types and the property paths the agent asks for.
namespace Evteto.VSphereInterface
{
    /// <summary>
    /// ManagedObjectType lists the server object types that the agent works with, and ToTypeString
    /// returns each enum member's name unchanged as the type string used in references.
    /// ManagedObjectProperty pairs one of these types with a dotted property path. The nested
    /// static classes hold fixed instances grouped by type, and they are the only place in this
    /// file where instances are made. Network.DistributedVirtualPortgroupKey is tagged with
    /// DistributedVirtualPortgroup rather than Network.
    /// </summary>
    public enum ManagedObjectType
    {
        Folder,
        Datacenter,
        ComputeResource,
        ClusterComputeResource,
        HostSystem,
        ResourcePool,
        VirtualMachine,
        Datastore,
        StoragePod,
        Network,
        DistributedVirtualPortgroup,
        HttpNfcLease,
        Task
    }

    public static class ManagedObjectTypeExtensions
    {
        /// <summary>The type name the server uses in managed object references.</summary>
        public static string ToTypeString(this ManagedObjectType type)
        {
            return type.ToString();
        }
    }

    /// <summary>A property path of a managed object type, e.g. "runtime.powerState" of VirtualMachine.</summary>
    public class ManagedObjectProperty
    {
        public ManagedObjectProperty(ManagedObjectType objectType, string path)
        {
            ObjectType = objectType;
            Path = path;
        }

        public ManagedObjectType ObjectType { get; private set; }

        public string Path { get; private set; }

        public static class VirtualMachine
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "name");
            public static readonly ManagedObjectProperty Network = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "network");
            public static readonly ManagedObjectProperty BiosGuid = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.uuid");
            public static readonly ManagedObjectProperty CustomPropertyNames = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "availableField");
            public static readonly ManagedObjectProperty CustomPropertyValues = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "customValue");
            public static readonly ManagedObjectProperty Description = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.annotation");
            public static readonly ManagedObjectProperty Endpoint = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "guest.hostName");
            public static readonly ManagedObjectProperty Hardware = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.hardware");
            public static readonly ManagedObjectProperty HardwareVersion = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.version");
            public static readonly ManagedObjectProperty GuestOSIdentifier = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.guestId");
            public static readonly ManagedObjectProperty Files = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.files");
            public static readonly ManagedObjectProperty GuestOSName = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.guestFullName");
            public static readonly ManagedObjectProperty Identity = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.instanceUuid");
            public static readonly ManagedObjectProperty IsTemplate = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "config.template");
            public static readonly ManagedObjectProperty MachineState = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "runtime.powerState");
            public static readonly ManagedObjectProperty ParentIdentity = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "runtime.host");
            public static readonly ManagedObjectProperty ManagedByExtension = new ManagedObjectProperty(ManagedObjectType.VirtualMachine, "summary.config.managedBy.extensionKey");
        }

        public static class Datastore
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.Datastore, "summary.name");
            public static readonly ManagedObjectProperty Free = new ManagedObjectProperty(ManagedObjectType.Datastore, "summary.freeSpace");
            public static readonly ManagedObjectProperty Identity = new ManagedObjectProperty(ManagedObjectType.Datastore, "summary.url");
            public static readonly ManagedObjectProperty Size = new ManagedObjectProperty(ManagedObjectType.Datastore, "summary.capacity");
            public static readonly ManagedObjectProperty Type = new ManagedObjectProperty(ManagedObjectType.Datastore, "summary.type");
            public static readonly ManagedObjectProperty Accessible = new ManagedObjectProperty(ManagedObjectType.Datastore, "summary.accessible");
            public static readonly ManagedObjectProperty Parent = new ManagedObjectProperty(ManagedObjectType.Datastore, "parent");
        }

        public static class StoragePod
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.StoragePod, "summary.name");
            public static readonly ManagedObjectProperty Size = new ManagedObjectProperty(ManagedObjectType.StoragePod, "summary.capacity");
            public static readonly ManagedObjectProperty Free = new ManagedObjectProperty(ManagedObjectType.StoragePod, "summary.freeSpace");
            public static readonly ManagedObjectProperty IsSDRSEnabled = new ManagedObjectProperty(ManagedObjectType.StoragePod, "podStorageDrsEntry.storageDrsConfig.podConfig.enabled");
            public static readonly ManagedObjectProperty VmConfig = new ManagedObjectProperty(ManagedObjectType.StoragePod, "podStorageDrsEntry.storageDrsConfig.vmConfig");
            public static readonly ManagedObjectProperty DefaultVmBehavior = new ManagedObjectProperty(ManagedObjectType.StoragePod, "podStorageDrsEntry.storageDrsConfig.podConfig.defaultVmBehavior");
        }

        public static class HostSystem
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.HostSystem, "name");
            public static readonly ManagedObjectProperty Parent = new ManagedObjectProperty(ManagedObjectType.HostSystem, "parent");
            public static readonly ManagedObjectProperty ConnectionState = new ManagedObjectProperty(ManagedObjectType.HostSystem, "runtime.connectionState");
            public static readonly ManagedObjectProperty InMaintenanceMode = new ManagedObjectProperty(ManagedObjectType.HostSystem, "runtime.inMaintenanceMode");
            public static readonly ManagedObjectProperty NumberOfSockets = new ManagedObjectProperty(ManagedObjectType.HostSystem, "hardware.cpuInfo.numCpuPackages");
            public static readonly ManagedObjectProperty Memory = new ManagedObjectProperty(ManagedObjectType.HostSystem, "hardware.memorySize");
            public static readonly ManagedObjectProperty MemoryUsedMB = new ManagedObjectProperty(ManagedObjectType.HostSystem, "summary.quickStats.overallMemoryUsage");
            public static readonly ManagedObjectProperty Uuid = new ManagedObjectProperty(ManagedObjectType.HostSystem, "hardware.systemInfo.uuid");
            public static readonly ManagedObjectProperty DataStore = new ManagedObjectProperty(ManagedObjectType.HostSystem, "datastore");
            public static readonly ManagedObjectProperty Network = new ManagedObjectProperty(ManagedObjectType.HostSystem, "network");
            public static readonly ManagedObjectProperty TpmSupported = new ManagedObjectProperty(ManagedObjectType.HostSystem, "capability.tpmSupported");
        }

        public static class ClusterComputeResource
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.ClusterComputeResource, "name");
            public static readonly ManagedObjectProperty Configuration = new ManagedObjectProperty(ManagedObjectType.ClusterComputeResource, "configuration");
            public static readonly ManagedObjectProperty Host = new ManagedObjectProperty(ManagedObjectType.ClusterComputeResource, "host");
            public static readonly ManagedObjectProperty DataStore = new ManagedObjectProperty(ManagedObjectType.ClusterComputeResource, "datastore");
        }

        public static class ComputeResource
        {
            public static readonly ManagedObjectProperty Host = new ManagedObjectProperty(ManagedObjectType.ComputeResource, "host");
        }

        public static class Network
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.Network, "name");
            public static readonly ManagedObjectProperty Summary = new ManagedObjectProperty(ManagedObjectType.Network, "summary");
            public static readonly ManagedObjectProperty DistributedVirtualPortgroupKey = new ManagedObjectProperty(ManagedObjectType.DistributedVirtualPortgroup, "key");
        }

        public static class ResourcePool
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.ResourcePool, "name");
            public static readonly ManagedObjectProperty Parent = new ManagedObjectProperty(ManagedObjectType.ResourcePool, "parent");
        }

        public static class Datacenter
        {
            public static readonly ManagedObjectProperty Name = new ManagedObjectProperty(ManagedObjectType.Datacenter, "name");
        }
    }
}
