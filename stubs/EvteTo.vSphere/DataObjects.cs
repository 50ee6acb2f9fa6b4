// Stand-in for the vendor's vSphere SOAP proxy (EvteTo.vSphere): the data objects the agent uses,
// with the generated proxy's shape (public lower-case fields, "...Specified" flags).
using System;

namespace EvteTo.vSphere
{
    public class ManagedObjectReference
    {
        public string type;
        public string Value;

        public override bool Equals(object obj)
        {
            var other = obj as ManagedObjectReference;
            return other != null && other.type == type && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return (type + ":" + Value).GetHashCode();
        }

        public override string ToString()
        {
            return type + ":" + Value;
        }
    }

    public class DynamicData
    {
    }

    /// <summary>
    /// Holds only some of the vSphere API's service content references; managers such as the task
    /// manager or the view manager have no field here.
    /// </summary>
    public class ServiceContent : DynamicData
    {
        public ManagedObjectReference rootFolder;
        public ManagedObjectReference propertyCollector;
        public AboutInfo about;
        public ManagedObjectReference sessionManager;
        public ManagedObjectReference searchIndex;
        public ManagedObjectReference customFieldsManager;
        public ManagedObjectReference customizationSpecManager;
        public ManagedObjectReference eventManager;
        public ManagedObjectReference fileManager;
        public ManagedObjectReference perfManager;
        public ManagedObjectReference storageResourceManager;
        public ManagedObjectReference ovfManager;
    }

    /// <summary>
    /// The vSphere API's AboutInfo also has vendor, build, osType, productLineId and apiType, which
    /// this stub lacks.
    /// </summary>
    public class AboutInfo : DynamicData
    {
        public string name;
        public string fullName;
        public string version;
        public string apiVersion;
        public string instanceUuid;
        public string licenseProductName;
        public string licenseProductVersion;
    }

    public class UserSession : DynamicData
    {
        public string key;
        public string userName;
        public DateTime loginTime;
    }

    public class SelectionSpec : DynamicData
    {
        public string name;
    }

    public class TraversalSpec : SelectionSpec
    {
        public string type;
        public string path;
        public bool skip;
        public bool skipSpecified;
        public SelectionSpec[] selectSet;
    }

    public class ObjectSpec : DynamicData
    {
        public ManagedObjectReference obj;
        public bool skip;
        public bool skipSpecified;
        public SelectionSpec[] selectSet;
    }

    public class PropertySpec : DynamicData
    {
        public string type;
        public bool all;
        public bool allSpecified;
        public string[] pathSet;
    }

    /// <summary>
    /// The vSphere API's filter spec also has reportMissingObjectsInResults; this stub does not.
    /// </summary>
    public class PropertyFilterSpec : DynamicData
    {
        public PropertySpec[] propSet;
        public ObjectSpec[] objectSet;
    }

    public class DynamicProperty
    {
        public string name;
        public object val;
    }

    /// <summary>
    /// Unlike the vSphere API's ObjectContent, there is no missingSet here, so properties the
    /// server could not read cannot be reported in this stub.
    /// </summary>
    public class ObjectContent : DynamicData
    {
        public ManagedObjectReference obj;
        public DynamicProperty[] propSet;
    }

    public enum TaskInfoState { queued, running, success, error }

    /// <summary>
    /// Unlike the vSphere API's TaskInfo, this one has no progress, start time, completion time or
    /// description.
    /// </summary>
    public class TaskInfo : DynamicData
    {
        public string key;
        public ManagedObjectReference task;
        public string name;
        public string descriptionId;
        public ManagedObjectReference entity;
        public string entityName;
        public TaskInfoState state;
        public bool cancelled;
        public object result;
        public LocalizedMethodFault error;
        public DateTime queueTime;
    }

    public class LocalizedMethodFault : DynamicData
    {
        public MethodFault fault;
        public string localizedMessage;
    }

    public enum ManagedEntityStatus { gray, green, yellow, red }

    public enum VirtualMachinePowerState { poweredOff, poweredOn, suspended }

    public enum HostSystemConnectionState { connected, notResponding, disconnected }

    public enum VirtualMachineToolsStatus { toolsNotInstalled, toolsNotRunning, toolsOld, toolsOk }

    public enum VirtualMachineMovePriority { lowPriority, highPriority, defaultPriority }

    public enum VirtualMachineRelocateTransformation { flat, sparse }

    public enum VirtualDeviceConfigSpecOperation { add, remove, edit }

    public enum VirtualDeviceConfigSpecFileOperation { create, destroy, replace }

    public enum VirtualSCSISharing { noSharing, physicalSharing, virtualSharing }

    public enum ArrayUpdateOperation { add, remove, edit }

    public enum EventFilterSpecRecursionOption { self, children, all }

    public enum PerfSummaryType { average, maximum, minimum, latest, summation, none }

    public class OptionValue : DynamicData
    {
        public string key;
        public object value;
    }

    public class Description : DynamicData
    {
        public string label;
        public string summary;
    }

    public class ElementDescription : Description
    {
        public string key;
    }

    // ---- virtual hardware ----

    public class VirtualHardware : DynamicData
    {
        public int numCPU;
        public int numCoresPerSocket;
        public int memoryMB;
        public VirtualDevice[] device;
    }

    public class VirtualDeviceConnectInfo : DynamicData
    {
        public bool startConnected;
        public bool allowGuestControl;
        public bool connected;
    }

    public class VirtualDeviceBackingInfo : DynamicData
    {
    }

    public class VirtualDeviceFileBackingInfo : VirtualDeviceBackingInfo
    {
        public string fileName;
        public ManagedObjectReference datastore;
    }

    public class VirtualDeviceDeviceBackingInfo : VirtualDeviceBackingInfo
    {
        public string deviceName;
    }

    public class VirtualDiskFlatVer2BackingInfo : VirtualDeviceFileBackingInfo
    {
        public string diskMode;
        public bool thinProvisioned;
        public bool thinProvisionedSpecified;
        public bool eagerlyScrub;
        public bool eagerlyScrubSpecified;
        public string uuid;
        public VirtualDiskFlatVer2BackingInfo parent;
    }

    public class VirtualDiskSparseVer2BackingInfo : VirtualDeviceFileBackingInfo
    {
        public string diskMode;
        public string uuid;
        public VirtualDiskSparseVer2BackingInfo parent;
    }

    public class VirtualDiskRawDiskMappingVer1BackingInfo : VirtualDeviceFileBackingInfo
    {
        public string lunUuid;
        public string deviceName;
        public string diskMode;
    }

    public class VirtualCdromIsoBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    public class VirtualEthernetCardNetworkBackingInfo : VirtualDeviceDeviceBackingInfo
    {
        public ManagedObjectReference network;
    }

    public class DistributedVirtualSwitchPortConnection : DynamicData
    {
        public string switchUuid;
        public string portgroupKey;
        public string portKey;
    }

    public class VirtualEthernetCardDistributedVirtualPortBackingInfo : VirtualDeviceBackingInfo
    {
        public DistributedVirtualSwitchPortConnection port;
    }

    public class VirtualEthernetCardOpaqueNetworkBackingInfo : VirtualDeviceBackingInfo
    {
        public string opaqueNetworkId;
        public string opaqueNetworkType;
    }

    public class VirtualDevice : DynamicData
    {
        public int key;
        public Description deviceInfo;
        public VirtualDeviceBackingInfo backing;
        public VirtualDeviceConnectInfo connectable;
        public int controllerKey;
        public bool controllerKeySpecified;
        public int unitNumber;
        public bool unitNumberSpecified;
    }

    public class VirtualController : VirtualDevice
    {
        public int busNumber;
        public int[] device;
    }

    public class VirtualIDEController : VirtualController { }

    public class VirtualSCSIController : VirtualController
    {
        public VirtualSCSISharing sharedBus;
    }

    public class VirtualBusLogicController : VirtualSCSIController { }

    public class VirtualLsiLogicController : VirtualSCSIController { }

    public class VirtualLsiLogicSASController : VirtualSCSIController { }

    public class ParaVirtualSCSIController : VirtualSCSIController { }

    public class VirtualDisk : VirtualDevice
    {
        public long capacityInKB;
    }

    public class VirtualCdrom : VirtualDevice { }

    public class VirtualEthernetCard : VirtualDevice
    {
        public string addressType;
        public string macAddress;
    }

    public class VirtualE1000 : VirtualEthernetCard { }

    public class VirtualPCNet32 : VirtualEthernetCard { }

    public class VirtualVmxnet : VirtualEthernetCard { }

    public class VirtualVmxnet2 : VirtualVmxnet { }

    public class VirtualVmxnet3 : VirtualVmxnet { }

    public class VirtualDeviceConfigSpec : DynamicData
    {
        public VirtualDeviceConfigSpecOperation operation;
        public bool operationSpecified;
        public VirtualDeviceConfigSpecFileOperation fileOperation;
        public bool fileOperationSpecified;
        public VirtualDevice device;
    }

    // ---- virtual machine configuration ----

    public class VirtualMachineFileInfo : DynamicData
    {
        public string vmPathName;
        public string snapshotDirectory;
        public string suspendDirectory;
        public string logDirectory;
    }

    public class ToolsConfigInfo : DynamicData
    {
        public bool afterPowerOn;
        public bool afterPowerOnSpecified;
    }

    public class VirtualMachineConsolePreferences : DynamicData
    {
        public bool enterFullScreenOnPowerOn;
        public bool enterFullScreenOnPowerOnSpecified;
    }

    public class ResourceAllocationInfo : DynamicData
    {
        public long reservation;
        public bool reservationSpecified;
    }

    public class VirtualMachineConfigSpec : DynamicData
    {
        public string name;
        public string version;
        public string uuid;
        public string instanceUuid;
        public string guestId;
        public string annotation;
        public VirtualMachineFileInfo files;
        public ToolsConfigInfo tools;
        public VirtualMachineConsolePreferences consolePreferences;
        public int numCPUs;
        public bool numCPUsSpecified;
        public int numCoresPerSocket;
        public bool numCoresPerSocketSpecified;
        public long memoryMB;
        public bool memoryMBSpecified;
        public ResourceAllocationInfo memoryAllocation;
        public VirtualDeviceConfigSpec[] deviceChange;
        public OptionValue[] extraConfig;
    }

    public class VirtualMachineConfigInfo : DynamicData
    {
        public string name;
        public string guestFullName;
        public string version;
        public string uuid;
        public string instanceUuid;
        public bool template;
        public string guestId;
        public string annotation;
        public VirtualMachineFileInfo files;
        public VirtualHardware hardware;
        public OptionValue[] extraConfig;
        public ResourceAllocationInfo memoryAllocation;
    }

    public class VirtualMachineRuntimeInfo : DynamicData
    {
        public ManagedObjectReference host;
        /// <summary>
        /// Typed with the host connection states here, whereas the vSphere API uses
        /// VirtualMachineConnectionState for a virtual machine (connected, disconnected, orphaned,
        /// inaccessible, invalid); orphaned, inaccessible and invalid cannot be held in this field.
        /// </summary>
        public HostSystemConnectionState connectionState;
        public VirtualMachinePowerState powerState;
        public DateTime? bootTime;
    }

    public class GuestInfo : DynamicData
    {
        public VirtualMachineToolsStatus toolsStatus;
        public string guestId;
        public string guestFullName;
        public string hostName;
        public string ipAddress;
    }

    public class ManagedByInfo : DynamicData
    {
        public string extensionKey;
        public string type;
    }

    public class VirtualMachineConfigSummary : DynamicData
    {
        public string name;
        public bool template;
        public string vmPathName;
        public ManagedByInfo managedBy;
    }

    /// <summary>
    /// Carries only the machine reference and config summary; the vSphere API's summary also has
    /// runtime, guest, storage, quick stats and overall status.
    /// </summary>
    public class VirtualMachineSummary : DynamicData
    {
        public ManagedObjectReference vm;
        public VirtualMachineConfigSummary config;
    }

    public class VirtualMachineSnapshotTree : DynamicData
    {
        public ManagedObjectReference snapshot;
        public ManagedObjectReference vm;
        public string name;
        public string description;
        public int id;
        public DateTime createTime;
        public VirtualMachineSnapshotTree[] childSnapshotList;
    }

    public class VirtualMachineSnapshotInfo : DynamicData
    {
        public ManagedObjectReference currentSnapshot;
        public VirtualMachineSnapshotTree[] rootSnapshotList;
    }

    public class VirtualMachineRelocateSpecDiskLocator : DynamicData
    {
        public int diskId;
        public ManagedObjectReference datastore;
        public string diskMoveType;
        public VirtualDeviceBackingInfo diskBackingInfo;
    }

    public class VirtualMachineRelocateSpec : DynamicData
    {
        public ManagedObjectReference datastore;
        public string diskMoveType;
        public ManagedObjectReference pool;
        public ManagedObjectReference host;
        public VirtualMachineRelocateSpecDiskLocator[] disk;
        public VirtualMachineRelocateTransformation transform;
        public bool transformSpecified;
    }

    public class VirtualMachineCloneSpec : DynamicData
    {
        public VirtualMachineRelocateSpec location;
        public bool template;
        public VirtualMachineConfigSpec config;
        public CustomizationSpec customization;
        public bool powerOn;
        public ManagedObjectReference snapshot;
    }

    public class VirtualMachineConfigOption : DynamicData
    {
        public string version;
        public VirtualDevice[] defaultDevice;
    }

    public class VirtualMachineTargetInfo : DynamicData
    {
        public string name;
        public ManagedObjectReference[] configurationTag;
    }

    public class DatastoreSummary : DynamicData
    {
        public ManagedObjectReference datastore;
        public string name;
        public string url;
        public long capacity;
        public long freeSpace;
        public bool multipleHostAccess;
        public bool accessible;
        public string type;
    }

    public class VirtualMachineDatastoreInfo : VirtualMachineTargetInfo
    {
        public DatastoreSummary datastore;
        public long maxFileSize;
    }

    public class NetworkSummary : DynamicData
    {
        public ManagedObjectReference network;
        public string name;
        public bool accessible;
    }

    public class OpaqueNetworkSummary : NetworkSummary
    {
        public string opaqueNetworkId;
        public string opaqueNetworkType;
    }

    public class VirtualMachineNetworkInfo : VirtualMachineTargetInfo
    {
        public NetworkSummary network;
    }

    public class OpaqueNetworkTargetInfo : VirtualMachineTargetInfo
    {
        public OpaqueNetworkSummary network;
    }

    /// <summary>
    /// Derives from VirtualMachineTargetInfo here, so it also carries name and configurationTag; in
    /// the vSphere API this type derives directly from DynamicData.
    /// </summary>
    public class DistributedVirtualPortgroupInfo : VirtualMachineTargetInfo
    {
        public string switchName;
        public string switchUuid;
        public string portgroupName;
        public string portgroupKey;
        public string portgroupType;
        public bool uplinkPortgroup;
        public ManagedObjectReference portgroup;
    }

    public class ConfigTarget : DynamicData
    {
        public int numCpus;
        public VirtualMachineDatastoreInfo[] datastore;
        public VirtualMachineNetworkInfo[] network;
        public OpaqueNetworkTargetInfo[] opaqueNetwork;
        public DistributedVirtualPortgroupInfo[] distributedVirtualPortgroup;
    }

    // ---- hosts, clusters, datastores, pods ----

    public class HostRuntimeInfo : DynamicData
    {
        public HostSystemConnectionState connectionState;
        public bool inMaintenanceMode;
    }

    public class HostSystemInfo : DynamicData
    {
        public string vendor;
        public string model;
        public string uuid;
    }

    public class HostCpuInfo : DynamicData
    {
        public short numCpuPackages;
        public short numCpuCores;
        public short numCpuThreads;
        public long hz;
    }

    public class HostHardwareInfo : DynamicData
    {
        public HostSystemInfo systemInfo;
        public HostCpuInfo cpuInfo;
        public long memorySize;
    }

    public class HostListSummaryQuickStats : DynamicData
    {
        public int overallCpuUsage;
        public int overallMemoryUsage;
    }

    public class HostListSummary : DynamicData
    {
        public ManagedObjectReference host;
        public HostListSummaryQuickStats quickStats;
    }

    /// <summary>
    /// Only one flag is kept; the vSphere API's host capability has many more.
    /// </summary>
    public class HostCapability : DynamicData
    {
        public bool tpmSupported;
    }

    public class ClusterDasConfigInfo : DynamicData
    {
        public bool enabled;
    }

    public class ClusterDrsConfigInfo : DynamicData
    {
        public bool enabled;
    }

    public class ClusterConfigInfo : DynamicData
    {
        public ClusterDasConfigInfo dasConfig;
        public ClusterDrsConfigInfo drsConfig;
    }

    public class ClusterConfigInfoEx : DynamicData
    {
        public ClusterDasConfigInfo dasConfig;
        public ClusterDrsConfigInfo drsConfig;
    }

    public class DatastoreInfo : DynamicData
    {
        public string name;
        public string url;
        public long freeSpace;
    }

    public class HostNasVolume : DynamicData
    {
        public string remoteHost;
        public string remotePath;
    }

    public class NasDatastoreInfo : DatastoreInfo
    {
        public HostNasVolume nas;
    }

    public class StoragePodSummary : DynamicData
    {
        public string name;
        public long capacity;
        public long freeSpace;
    }

    public class StorageDrsVmConfigInfo : DynamicData
    {
        public ManagedObjectReference vm;
        public bool enabled;
        public bool enabledSpecified;
        public string behavior;
    }

    public class StorageDrsPodConfigInfo : DynamicData
    {
        public bool enabled;
        public string defaultVmBehavior;
        public OptionValue[] option;
    }

    public class StorageDrsConfigInfo : DynamicData
    {
        public StorageDrsPodConfigInfo podConfig;
        public StorageDrsVmConfigInfo[] vmConfig;
    }

    public class PodStorageDrsEntry : DynamicData
    {
        public StorageDrsConfigInfo storageDrsConfig;
    }

    public class StorageDrsOptionSpec : DynamicData
    {
        public ArrayUpdateOperation operation;
        public OptionValue option;
    }

    public class StorageDrsPodConfigSpec : DynamicData
    {
        public StorageDrsOptionSpec[] option;
    }

    public class StorageDrsConfigSpec : DynamicData
    {
        public StorageDrsPodConfigSpec podConfigSpec;
    }

    public class PodDiskLocator : DynamicData
    {
        public int diskId;
        public string diskMoveType;
        public VirtualDeviceBackingInfo diskBackingInfo;
    }

    public class VmPodConfigForPlacement : DynamicData
    {
        public ManagedObjectReference storagePod;
        public PodDiskLocator[] disk;
        public StorageDrsVmConfigInfo vmConfig;
    }

    public class StorageDrsPodSelectionSpec : DynamicData
    {
        public VmPodConfigForPlacement[] initialVmConfig;
        public ManagedObjectReference storagePod;
    }

    public class StoragePlacementSpec : DynamicData
    {
        public string type;
        public ManagedObjectReference vm;
        public StorageDrsPodSelectionSpec podSelectionSpec;
        public VirtualMachineCloneSpec cloneSpec;
        public string cloneName;
        public VirtualMachineConfigSpec configSpec;
        public VirtualMachineRelocateSpec relocateSpec;
        public ManagedObjectReference resourcePool;
        public ManagedObjectReference host;
        public ManagedObjectReference folder;
        public int resourceLeaseDurationSec;
        public bool resourceLeaseDurationSecSpecified;
    }

    public class StoragePlacementAction : DynamicData
    {
        public ManagedObjectReference vm;
        public ManagedObjectReference destination;
    }

    public class ClusterRecommendation : DynamicData
    {
        public string key;
        public string type;
        public int rating;
        public string reason;
        public StoragePlacementAction[] action;
    }

    public class StoragePlacementResult : DynamicData
    {
        public ClusterRecommendation[] recommendations;
        public LocalizedMethodFault drsFault;
    }

    public class ApplyStorageRecommendationResult : DynamicData
    {
        public ManagedObjectReference vm;
    }

    // ---- datastore browsing ----

    public class HostDatastoreBrowserSearchSpec : DynamicData
    {
        public string[] matchPattern;
        public bool searchCaseInsensitive;
        public bool searchCaseInsensitiveSpecified;
    }

    public class FileInfo : DynamicData
    {
        public string path;
        public long fileSize;
    }

    public class HostDatastoreBrowserSearchResults : DynamicData
    {
        public ManagedObjectReference datastore;
        public string folderPath;
        public FileInfo[] file;
    }

    // ---- custom fields ----

    public class CustomFieldDef : DynamicData
    {
        public int key;
        public string name;
        public string type;
        public string managedObjectType;
    }

    public class CustomFieldValue : DynamicData
    {
        public int key;
    }

    public class CustomFieldStringValue : CustomFieldValue
    {
        public string value;
    }

    // ---- guest customization ----

    public class CustomizationSpecInfo : DynamicData
    {
        public string name;
        public string description;
        public string type;
    }

    public class CustomizationIpGenerator : DynamicData { }

    public class CustomizationDhcpIpGenerator : CustomizationIpGenerator { }

    public class CustomizationFixedIp : CustomizationIpGenerator
    {
        public string ipAddress;
    }

    public class CustomizationIPSettings : DynamicData
    {
        public CustomizationIpGenerator ip;
        public string subnetMask;
        public string[] gateway;
        public string[] dnsServerList;
        public string dnsDomain;
        public string primaryWINS;
        public string secondaryWINS;
    }

    public class CustomizationAdapterMapping : DynamicData
    {
        public string macAddress;
        public CustomizationIPSettings adapter;
    }

    public class CustomizationGlobalIPSettings : DynamicData
    {
        public string[] dnsSuffixList;
        public string[] dnsServerList;
    }

    /// <summary>
    /// The vSphere API's customization spec also has identity, which it requires, and options;
    /// neither exists in this stub.
    /// </summary>
    public class CustomizationSpec : DynamicData
    {
        public CustomizationGlobalIPSettings globalIPSettings;
        public CustomizationAdapterMapping[] nicSettingMap;
    }

    public class CustomizationSpecItem : DynamicData
    {
        public CustomizationSpecInfo info;
        public CustomizationSpec spec;
    }

    // ---- performance ----

    public class PerfInterval : DynamicData
    {
        public int key;
        public int samplingPeriod;
        public string name;
        public int length;
        public int level;
        public bool enabled;
    }

    public class PerfCounterInfo : DynamicData
    {
        public int key;
        public ElementDescription nameInfo;
        public ElementDescription groupInfo;
        public ElementDescription unitInfo;
        public PerfSummaryType rollupType;
    }

    public class PerfMetricId : DynamicData
    {
        public int counterId;
        public string instance;
    }

    /// <summary>
    /// The vSphere API's query spec also has format, which selects normal or CSV results; this stub
    /// has no such field.
    /// </summary>
    public class PerfQuerySpec : DynamicData
    {
        public ManagedObjectReference entity;
        public DateTime startTime;
        public bool startTimeSpecified;
        public DateTime endTime;
        public bool endTimeSpecified;
        public int maxSample;
        public bool maxSampleSpecified;
        public PerfMetricId[] metricId;
        public int intervalId;
        public bool intervalIdSpecified;
    }

    public class PerfSampleInfo : DynamicData
    {
        public DateTime timestamp;
        public int interval;
    }

    public class PerfMetricSeries : DynamicData
    {
        public PerfMetricId id;
    }

    public class PerfMetricIntSeries : PerfMetricSeries
    {
        public long[] value;
    }

    public class PerfEntityMetricBase : DynamicData
    {
        public ManagedObjectReference entity;
    }

    public class PerfEntityMetric : PerfEntityMetricBase
    {
        public PerfSampleInfo[] sampleInfo;
        public PerfMetricSeries[] value;
    }

    // ---- OVF import ----

    public class OvfCreateImportSpecParams : DynamicData
    {
        public string entityName;
        public string locale;
        public string deploymentOption;
        public KeyValue[] propertyMapping;
    }

    public class KeyValue : DynamicData
    {
        public string key;
        public string value;
    }

    public class ImportSpec : DynamicData { }

    public class VirtualMachineImportSpec : ImportSpec
    {
        public VirtualMachineConfigSpec configSpec;
    }

    public class OvfFileItem : DynamicData
    {
        public string deviceId;
        public string path;
        public long size;
        public bool create;
    }

    public class OvfCreateImportSpecResult : DynamicData
    {
        public ImportSpec importSpec;
        public OvfFileItem[] fileItem;
        public LocalizedMethodFault[] error;
        public LocalizedMethodFault[] warning;
    }

    public class HttpNfcLeaseDeviceUrl : DynamicData
    {
        public string key;
        public string importKey;
        public string url;
        public string sslThumbprint;
    }

    public class HttpNfcLeaseInfo : DynamicData
    {
        public ManagedObjectReference lease;
        public ManagedObjectReference entity;
        public HttpNfcLeaseDeviceUrl[] deviceUrl;
    }

    // ---- events ----

    public class EventFilterSpecByEntity : DynamicData
    {
        public ManagedObjectReference entity;
        public EventFilterSpecRecursionOption recursion;
    }

    public class EventFilterSpec : DynamicData
    {
        public EventFilterSpecByEntity entity;
        public string[] type;
    }

    public class EntityEventArgument : DynamicData
    {
        public string name;
    }

    public class VmEventArgument : EntityEventArgument
    {
        public ManagedObjectReference vm;
    }

    /// <summary>
    /// Of the entity arguments a vSphere event carries (datacenter, computeResource, host, vm, ds,
    /// net, dvs), only vm is kept here.
    /// </summary>
    public class Event : DynamicData
    {
        public int key;
        public int chainId;
        public DateTime createdTime;
        public string userName;
        public VmEventArgument vm;
        public string fullFormattedMessage;
    }

    public class VmEvent : Event { }

    public class VmCreatedEvent : VmEvent { }

    public class VmCloneEvent : VmEvent { }

    public class VmClonedEvent : VmCloneEvent { }

    public class VmDeployedEvent : VmEvent { }

    public class VmPoweredOffEvent : VmEvent { }

    public class VmPoweredOnEvent : VmEvent { }

    public class DrsVmPoweredOnEvent : VmPoweredOnEvent { }

    public class CustomizationEvent : VmEvent { }

    public class CustomizationSucceeded : CustomizationEvent { }

    public class CustomizationFailed : CustomizationEvent { }

    // ---- faults ----

    public class MethodFault : DynamicData { }

    /// <summary>
    /// Every fault in this stub derives straight from MethodFault. In the vSphere API they sit
    /// under intermediate classes, for example FileFault for FileAlreadyExists and NoDiskSpace, or
    /// VimFault for InvalidLogin. Code here therefore cannot test for such groups by their base
    /// type.
    /// </summary>
    public class InvalidArgument : MethodFault
    {
        public string invalidProperty;
    }

    public class NoDiskSpace : MethodFault
    {
        public string datastore;
    }

    public class ManagedObjectNotFound : MethodFault
    {
        public ManagedObjectReference obj;
    }

    public class DuplicateName : MethodFault
    {
        public string name;
        public ManagedObjectReference @object;
    }

    public class FileAlreadyExists : MethodFault
    {
        public string file;
    }

    public class InvalidLogin : MethodFault { }

    public class InvalidState : MethodFault { }
}
