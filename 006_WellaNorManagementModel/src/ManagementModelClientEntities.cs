#define CODE_ANALYSIS

namespace WellaNor.ManagementModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.Serialization;
    
    #region Entities

    /// <summary>
    /// Data class for table [VirtualMachine]
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore")]
    [GeneratedCode("WellaNor.Common.Entities.Client","5.2.0.0")]
    [DataContract(IsReference=true)]
    [DataServiceKey("VirtualMachineID")]
    public class VirtualMachine : INotifyPropertyChanged
    {
        public System.Guid VirtualMachineTemplateID { get; set; }
        public string BlueprintName { get; set; }
        public string ComponentName { get; set; }

        // Hidden VM properties that control workflows
        public const string HiddenProperty_ReservationPolicyID = "__reservationPolicyID";
        public const string HiddenProperty_Reason = "__request_reason";
        public const string HiddenProperty_Failure = "__last_workitem_error";
        public const string HiddenProperty_VrmApprovalWorkflowResult = "__vrmApprovalWorkflowResult";
        public const string HiddenProperty_ApprovalReason = "__request_approval_reason";
        public const string HiddenProperty_FinalState = "__FinalState";
        public const string HiddenProperty_LegacyWorkflowUserProperty = "__Legacy.Workflow.User";
        public const string HiddenProperty_LegacyWorkflowImpersonatingUserProperty = "__Legacy.Workflow.ImpersonatingUser";

        // Known virtual machine properties
        public const string Property_Hostname = "hostname";
        public const string Property_ForceShimProvisioningWorkflow = "VirtualMachine.Provision.ForceAsyncWorkflow";
        private Guid _VirtualMachineID;
        private string _VirtualMachineName;
        private Nullable<DateTime> _Expires;
        private string _InitiatorType;
        private string _Notes;
        private string _GuestOS;
        private string _VMUniqueID;
        private string _PlatformDetails;
        private Nullable<DateTime> _VMCreationDate;
        private Nullable<DateTime> _VMDeleteDate;
        private Nullable<DateTime> _LastLoggedDate;
        private string _LastLoggedUser;
        private Nullable<DateTime> _LastPowerOffDate;
        private Nullable<DateTime> _LastPowerOnDate;
        private bool _OwnerExists;
        private Nullable<Int32> _UsageIndex;
        private string _UsageIndexIgnoreBy;
        private bool _IsDeleted;
        private bool _IsMissing;
        private bool _IsRogue;
        private bool _IsRunning;
        private Nullable<DateTime> _RecCreationTime;
        private Nullable<DateTime> _RecDeleteTime;
        private Nullable<DateTime> _RecUpdateTime;
        private Nullable<Int64> _Flags;
        private string _Text1;
        private string _Text2;
        private Nullable<Int32> _VMCPUs;
        private Nullable<Int64> _VMTotalMemoryMB;
        private Nullable<Int64> _VMTotalStorageGB;
        private string _GuestOSFamily;
        private string _VirtualMachineState;
        private string _CurrentTask;
        private bool _IsTemplate;
        private string _VMDNSName;
        private Nullable<Decimal> _VMUsedStorageGB;
        private string _FileLevelCloneImageName;
        private Nullable<Decimal> _VMInitialUsedSpace;
        private Nullable<Decimal> _VMEstimatedUsedSpace;
        private int _ExpireDays;
        private string _StoragePath;
        private bool _ConnectToVdi;
        private Byte _BlueprintType;
        private Byte _MachineType;
        private bool _IsManaged;
        private bool _IsComponent;
        private Nullable<Guid> _ParentMachineID;
        private Collection<Request> _Requests = new Collection<Request>();
        private Collection<StaticIPv4Address> _StaticIPv4Addresses = new Collection<StaticIPv4Address>();
        private Collection<VMDiskHardware> _VMDiskHardware = new Collection<VMDiskHardware>();
        private Collection<VMToNetwork> _VMToNetworks = new Collection<VMToNetwork>();
        private Collection<VirtualMachineProperty> _VirtualMachineProperties = new Collection<VirtualMachineProperty>();
        private Collection<VMSnapshot> _VMSnapshots = new Collection<VMSnapshot>();
        private Collection<StateOperation> _StateOperations = new Collection<StateOperation>();
        private Collection<AppServiceComponent> _Components = new Collection<AppServiceComponent>();
        private Collection<VirtualMachine> _ChildVirtualMachines = new Collection<VirtualMachine>();
        private Collection<AppServiceComponentTemplate> _AppServiceComponentTemplates = new Collection<AppServiceComponentTemplate>();
        [DataMember]
        public Guid VirtualMachineID
        {
            get
            {
                return _VirtualMachineID;
            }

            set
            {
                if (this._VirtualMachineID != value)
                {
                    this._VirtualMachineID = value;
                    this.OnPropertyChanged("VirtualMachineID");
                }
            }
        }

        [DataMember]
        public string VirtualMachineName
        {
            get
            {
                return _VirtualMachineName;
            }

            set
            {
                if (this._VirtualMachineName != value)
                {
                    this._VirtualMachineName = value;
                    this.OnPropertyChanged("VirtualMachineName");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> Expires
        {
            get
            {
                return _Expires;
            }

            set
            {
                if (this._Expires != value)
                {
                    this._Expires = value;
                    this.OnPropertyChanged("Expires");
                }
            }
        }

        [DataMember]
        public string InitiatorType
        {
            get
            {
                return _InitiatorType;
            }

            set
            {
                if (this._InitiatorType != value)
                {
                    this._InitiatorType = value;
                    this.OnPropertyChanged("InitiatorType");
                }
            }
        }

        [DataMember]
        public string Notes
        {
            get
            {
                return _Notes;
            }

            set
            {
                if (this._Notes != value)
                {
                    this._Notes = value;
                    this.OnPropertyChanged("Notes");
                }
            }
        }

        [DataMember]
        public string GuestOS
        {
            get
            {
                return _GuestOS;
            }

            set
            {
                if (this._GuestOS != value)
                {
                    this._GuestOS = value;
                    this.OnPropertyChanged("GuestOS");
                }
            }
        }

        [DataMember]
        public string VMUniqueID
        {
            get
            {
                return _VMUniqueID;
            }

            set
            {
                if (this._VMUniqueID != value)
                {
                    this._VMUniqueID = value;
                    this.OnPropertyChanged("VMUniqueID");
                }
            }
        }

        [DataMember]
        public string PlatformDetails
        {
            get
            {
                return _PlatformDetails;
            }

            set
            {
                if (this._PlatformDetails != value)
                {
                    this._PlatformDetails = value;
                    this.OnPropertyChanged("PlatformDetails");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> VMCreationDate
        {
            get
            {
                return _VMCreationDate;
            }

            set
            {
                if (this._VMCreationDate != value)
                {
                    this._VMCreationDate = value;
                    this.OnPropertyChanged("VMCreationDate");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> VMDeleteDate
        {
            get
            {
                return _VMDeleteDate;
            }

            set
            {
                if (this._VMDeleteDate != value)
                {
                    this._VMDeleteDate = value;
                    this.OnPropertyChanged("VMDeleteDate");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> LastLoggedDate
        {
            get
            {
                return _LastLoggedDate;
            }

            set
            {
                if (this._LastLoggedDate != value)
                {
                    this._LastLoggedDate = value;
                    this.OnPropertyChanged("LastLoggedDate");
                }
            }
        }

        [DataMember]
        public string LastLoggedUser
        {
            get
            {
                return _LastLoggedUser;
            }

            set
            {
                if (this._LastLoggedUser != value)
                {
                    this._LastLoggedUser = value;
                    this.OnPropertyChanged("LastLoggedUser");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> LastPowerOffDate
        {
            get
            {
                return _LastPowerOffDate;
            }

            set
            {
                if (this._LastPowerOffDate != value)
                {
                    this._LastPowerOffDate = value;
                    this.OnPropertyChanged("LastPowerOffDate");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> LastPowerOnDate
        {
            get
            {
                return _LastPowerOnDate;
            }

            set
            {
                if (this._LastPowerOnDate != value)
                {
                    this._LastPowerOnDate = value;
                    this.OnPropertyChanged("LastPowerOnDate");
                }
            }
        }

        [DataMember]
        public bool OwnerExists
        {
            get
            {
                return _OwnerExists;
            }

            set
            {
                if (this._OwnerExists != value)
                {
                    this._OwnerExists = value;
                    this.OnPropertyChanged("OwnerExists");
                }
            }
        }

        [DataMember]
        public Nullable<Int32> UsageIndex
        {
            get
            {
                return _UsageIndex;
            }

            set
            {
                if (this._UsageIndex != value)
                {
                    this._UsageIndex = value;
                    this.OnPropertyChanged("UsageIndex");
                }
            }
        }

        [DataMember]
        public string UsageIndexIgnoreBy
        {
            get
            {
                return _UsageIndexIgnoreBy;
            }

            set
            {
                if (this._UsageIndexIgnoreBy != value)
                {
                    this._UsageIndexIgnoreBy = value;
                    this.OnPropertyChanged("UsageIndexIgnoreBy");
                }
            }
        }

        [DataMember]
        public bool IsDeleted
        {
            get
            {
                return _IsDeleted;
            }

            set
            {
                if (this._IsDeleted != value)
                {
                    this._IsDeleted = value;
                    this.OnPropertyChanged("IsDeleted");
                }
            }
        }

        [DataMember]
        public bool IsMissing
        {
            get
            {
                return _IsMissing;
            }

            set
            {
                if (this._IsMissing != value)
                {
                    this._IsMissing = value;
                    this.OnPropertyChanged("IsMissing");
                }
            }
        }

        [DataMember]
        public bool IsRogue
        {
            get
            {
                return _IsRogue;
            }

            set
            {
                if (this._IsRogue != value)
                {
                    this._IsRogue = value;
                    this.OnPropertyChanged("IsRogue");
                }
            }
        }

        [DataMember]
        public bool IsRunning
        {
            get
            {
                return _IsRunning;
            }

            set
            {
                if (this._IsRunning != value)
                {
                    this._IsRunning = value;
                    this.OnPropertyChanged("IsRunning");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> RecCreationTime
        {
            get
            {
                return _RecCreationTime;
            }

            set
            {
                if (this._RecCreationTime != value)
                {
                    this._RecCreationTime = value;
                    this.OnPropertyChanged("RecCreationTime");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> RecDeleteTime
        {
            get
            {
                return _RecDeleteTime;
            }

            set
            {
                if (this._RecDeleteTime != value)
                {
                    this._RecDeleteTime = value;
                    this.OnPropertyChanged("RecDeleteTime");
                }
            }
        }

        [DataMember]
        public Nullable<DateTime> RecUpdateTime
        {
            get
            {
                return _RecUpdateTime;
            }

            set
            {
                if (this._RecUpdateTime != value)
                {
                    this._RecUpdateTime = value;
                    this.OnPropertyChanged("RecUpdateTime");
                }
            }
        }

        [DataMember]
        public Nullable<Int64> Flags
        {
            get
            {
                return _Flags;
            }

            set
            {
                if (this._Flags != value)
                {
                    this._Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }

        [DataMember]
        public string Text1
        {
            get
            {
                return _Text1;
            }

            set
            {
                if (this._Text1 != value)
                {
                    this._Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }

        [DataMember]
        public string Text2
        {
            get
            {
                return _Text2;
            }

            set
            {
                if (this._Text2 != value)
                {
                    this._Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }

        [DataMember]
        public Nullable<Int32> VMCPUs
        {
            get
            {
                return _VMCPUs;
            }

            set
            {
                if (this._VMCPUs != value)
                {
                    this._VMCPUs = value;
                    this.OnPropertyChanged("VMCPUs");
                }
            }
        }

        [DataMember]
        public Nullable<Int64> VMTotalMemoryMB
        {
            get
            {
                return _VMTotalMemoryMB;
            }

            set
            {
                if (this._VMTotalMemoryMB != value)
                {
                    this._VMTotalMemoryMB = value;
                    this.OnPropertyChanged("VMTotalMemoryMB");
                }
            }
        }

        [DataMember]
        public Nullable<Int64> VMTotalStorageGB
        {
            get
            {
                return _VMTotalStorageGB;
            }

            set
            {
                if (this._VMTotalStorageGB != value)
                {
                    this._VMTotalStorageGB = value;
                    this.OnPropertyChanged("VMTotalStorageGB");
                }
            }
        }

        [DataMember]
        public string GuestOSFamily
        {
            get
            {
                return _GuestOSFamily;
            }

            set
            {
                if (this._GuestOSFamily != value)
                {
                    this._GuestOSFamily = value;
                    this.OnPropertyChanged("GuestOSFamily");
                }
            }
        }

        [DataMember]
        public string VirtualMachineState
        {
            get
            {
                return _VirtualMachineState;
            }

            set
            {
                if (this._VirtualMachineState != value)
                {
                    this._VirtualMachineState = value;
                    this.OnPropertyChanged("VirtualMachineState");
                }
            }
        }

        [DataMember]
        public string CurrentTask
        {
            get
            {
                return _CurrentTask;
            }

            set
            {
                if (this._CurrentTask != value)
                {
                    this._CurrentTask = value;
                    this.OnPropertyChanged("CurrentTask");
                }
            }
        }

        [DataMember]
        public bool IsTemplate
        {
            get
            {
                return _IsTemplate;
            }

            set
            {
                if (this._IsTemplate != value)
                {
                    this._IsTemplate = value;
                    this.OnPropertyChanged("IsTemplate");
                }
            }
        }

        [DataMember]
        public string VMDNSName
        {
            get
            {
                return _VMDNSName;
            }

            set
            {
                if (this._VMDNSName != value)
                {
                    this._VMDNSName = value;
                    this.OnPropertyChanged("VMDNSName");
                }
            }
        }

        [DataMember]
        public Nullable<Decimal> VMUsedStorageGB
        {
            get
            {
                return _VMUsedStorageGB;
            }

            set
            {
                if (this._VMUsedStorageGB != value)
                {
                    this._VMUsedStorageGB = value;
                    this.OnPropertyChanged("VMUsedStorageGB");
                }
            }
        }

        [DataMember]
        public string FileLevelCloneImageName
        {
            get
            {
                return _FileLevelCloneImageName;
            }

            set
            {
                if (this._FileLevelCloneImageName != value)
                {
                    this._FileLevelCloneImageName = value;
                    this.OnPropertyChanged("FileLevelCloneImageName");
                }
            }
        }

        [DataMember]
        public Nullable<Decimal> VMInitialUsedSpace
        {
            get
            {
                return _VMInitialUsedSpace;
            }

            set
            {
                if (this._VMInitialUsedSpace != value)
                {
                    this._VMInitialUsedSpace = value;
                    this.OnPropertyChanged("VMInitialUsedSpace");
                }
            }
        }

        [DataMember]
        public Nullable<Decimal> VMEstimatedUsedSpace
        {
            get
            {
                return _VMEstimatedUsedSpace;
            }

            set
            {
                if (this._VMEstimatedUsedSpace != value)
                {
                    this._VMEstimatedUsedSpace = value;
                    this.OnPropertyChanged("VMEstimatedUsedSpace");
                }
            }
        }

        [DataMember]
        public int ExpireDays
        {
            get
            {
                return _ExpireDays;
            }

            set
            {
                if (this._ExpireDays != value)
                {
                    this._ExpireDays = value;
                    this.OnPropertyChanged("ExpireDays");
                }
            }
        }

        [DataMember]
        public string StoragePath
        {
            get
            {
                return _StoragePath;
            }

            set
            {
                if (this._StoragePath != value)
                {
                    this._StoragePath = value;
                    this.OnPropertyChanged("StoragePath");
                }
            }
        }

        [DataMember]
        public bool ConnectToVdi
        {
            get
            {
                return _ConnectToVdi;
            }

            set
            {
                if (this._ConnectToVdi != value)
                {
                    this._ConnectToVdi = value;
                    this.OnPropertyChanged("ConnectToVdi");
                }
            }
        }

        [DataMember]
        public Byte BlueprintType
        {
            get
            {
                return _BlueprintType;
            }

            set
            {
                if (this._BlueprintType != value)
                {
                    this._BlueprintType = value;
                    this.OnPropertyChanged("BlueprintType");
                }
            }
        }

        [DataMember]
        public Byte MachineType
        {
            get
            {
                return _MachineType;
            }

            set
            {
                if (this._MachineType != value)
                {
                    this._MachineType = value;
                    this.OnPropertyChanged("MachineType");
                }
            }
        }

        [DataMember]
        public bool IsManaged
        {
            get
            {
                return _IsManaged;
            }

            set
            {
                if (this._IsManaged != value)
                {
                    this._IsManaged = value;
                    this.OnPropertyChanged("IsManaged");
                }
            }
        }

        [DataMember]
        public bool IsComponent
        {
            get
            {
                return _IsComponent;
            }

            set
            {
                if (this._IsComponent != value)
                {
                    this._IsComponent = value;
                    this.OnPropertyChanged("IsComponent");
                }
            }
        }

        [DataMember]
        public Nullable<Guid> ParentMachineID
        {
            get
            {
                return _ParentMachineID;
            }

            set
            {
                if (this._ParentMachineID != value)
                {
                    this._ParentMachineID = value;
                    this.OnPropertyChanged("ParentMachineID");
                }
            }
        }

        [DataMember]
        public Host Host { get; set; }

        [DataMember]
        public HostReservation HostReservation { get; set; }

        [DataMember]
        public ResourcePool ResourcePool { get; set; }

        [DataMember]
        public VirtualMachineTemplate VirtualMachineTemplate { get; set; }

        [DataMember]
        public Collection<Request> Requests
        {
            get
            {
                return _Requests;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._Requests = value;
                }
            }
        }

        [DataMember]
        public VMPerformance VMPerformance { get; set; }

        [DataMember]
        public HostReservationToStorage HostReservationToStorage { get; set; }

        [DataMember]
        public PhysicalMachine PhysicalMachine { get; set; }

        [DataMember]
        public User Approver { get; set; }

        [DataMember]
        public User Owner { get; set; }

        [DataMember]
        public Collection<StaticIPv4Address> StaticIPv4Addresses
        {
            get
            {
                return _StaticIPv4Addresses;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._StaticIPv4Addresses = value;
                }
            }
        }

        [DataMember]
        public Collection<VMDiskHardware> VMDiskHardware
        {
            get
            {
                return _VMDiskHardware;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._VMDiskHardware = value;
                }
            }
        }

        [DataMember]
        public Collection<VMToNetwork> VMToNetworks
        {
            get
            {
                return _VMToNetworks;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._VMToNetworks = value;
                }
            }
        }

        [DataMember]
        public Collection<VirtualMachineProperty> VirtualMachineProperties
        {
            get
            {
                return _VirtualMachineProperties;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._VirtualMachineProperties = value;
                }
            }
        }

        [DataMember]
        public VirtualMachineExt VirtualMachineExt { get; set; }

        [DataMember]
        public Collection<VMSnapshot> VMSnapshots
        {
            get
            {
                return _VMSnapshots;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._VMSnapshots = value;
                }
            }
        }

        [DataMember]
        public Collection<StateOperation> StateOperations
        {
            get
            {
                return _StateOperations;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._StateOperations = value;
                }
            }
        }

        [DataMember]
        public AppServiceComponent AppServiceComponent { get; set; }

        [DataMember]
        public Collection<AppServiceComponent> Components
        {
            get
            {
                return _Components;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._Components = value;
                }
            }
        }

        [DataMember]
        public MachineCostView Cost { get; set; }

        [DataMember]
        public Collection<VirtualMachine> ChildVirtualMachines
        {
            get
            {
                return _ChildVirtualMachines;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._ChildVirtualMachines = value;
                }
            }
        }

        [DataMember]
        public VirtualMachine ParentVirtualMachine { get; set; }

        [DataMember]
        public Collection<AppServiceComponentTemplate> AppServiceComponentTemplates
        {
            get
            {
                return _AppServiceComponentTemplates;
            }
            set
            {
                if (value != null)   // WCF serializer might return null collection as wcf is just considering get/set properties without ShouldSerialize methods
                                     // only assign non-null values to ensure the member variables are always instantiated
                {
                    this._AppServiceComponentTemplates = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns the value of the MachineType enum
        /// </summary>
        internal MachineTypeT MachineTypeT
        {
            get { return (MachineTypeT)MachineType; }
            set { MachineType = (Byte)value; }
        }

        /// <summary>
        /// Returns the value of the BlueprintType enum
        /// </summary>
        internal BlueprintTypeT BlueprintTypeT
        {
            get { return (BlueprintTypeT)BlueprintType; }
            set { BlueprintType = (Byte)value; }
        }

        /// <summary>
        /// Fetch the merged list of <see cref="CustomProperty" />s from the <see cref="GlobalProfile"/>s, <see cref="VirtualMachineTemplate" />,
        /// <see cref="HostReservation" />, <see cref="Host" />, and "Builtin" (i.e., for the VM object) objects.
        /// If two objects have the same property, the order of precedence for returning the value is to first use the
        /// "Builtin" version of the property, then use the version from the <see cref="Host" />, 
        /// then use the version from the <see cref="HostReservation" />,
        /// then use the version from the <see cref="VirtualMachineTemplate" />,
        /// then use the version from the <see cref="GlobalProfile" />
        /// </summary>
        /// <param name="propertyType">Property type that acts as a filter for property list to be returned</param>
        /// <returns>
        /// The collection of properties filtered based on propertyType.
        /// </returns>
        public System.Collections.Generic.List<CustomProperty> GetMergedProperties(CustomProperty.PropertyType propertyType)
        {
            System.Collections.Generic.List<CustomProperty> customProperties = new System.Collections.Generic.List<CustomProperty>();

            System.Collections.Generic.List<CustomProperty> mergeList;

            if (VirtualMachineTemplate != null)
            {
                // Find the global profiles
                CustomProperty order = VirtualMachineTemplate.
                    VirtualMachineTemplateProperties.
                    Select(p => p as CustomProperty).
                    Where(p => p.PropertyName == "__buildprofile_order").
                    FirstOrDefault();

                System.Collections.Generic.List<Guid> globalProfileIds = CustomProperty.GetGuidList(order);

                foreach (Guid id in globalProfileIds)
                {
                    GlobalProfile gp = VirtualMachineTemplate.GlobalProfiles.Where(gpx => gpx.GlobalProfileID == id).FirstOrDefault();

                    if (gp != null)
                    {
                        mergeList = gp.GlobalProfileProperties.Select(x => x as CustomProperty).Where(x => x.IsPropertyOfType(propertyType)).ToList();
                        CustomProperty.MergeProperties(customProperties, mergeList, propertyType);
                    }
                }

                mergeList = this.VirtualMachineTemplate.
                    VirtualMachineTemplateProperties.
                    Select(x => x as CustomProperty).
                    Where(x => x.IsPropertyOfType(propertyType)).
                    ToList();

                CustomProperty.MergeProperties(customProperties, mergeList, propertyType);
            }

            if (this.HostReservation != null && this.HostReservation.ProvisioningGroup != null)
            {
                mergeList = this.HostReservation.ProvisioningGroup.ProvisioningGroupProperties.
                    Select(x => x as CustomProperty).
                    Where(x => x.IsPropertyOfType(propertyType)).
                    ToList();

                CustomProperty.MergeProperties(customProperties, mergeList, propertyType);
            }

            if (Host != null)
            {
                mergeList = Host.HostProperties.
                    Select(x => x as CustomProperty).
                    Where(x => x.IsPropertyOfType(propertyType)).
                    ToList();
                CustomProperty.MergeProperties(customProperties, mergeList, propertyType);
            }

            if (this.HostReservation != null)
            {
                mergeList = this.HostReservation.HostReservationProperties.
                    Select(x => x as CustomProperty).
                    Where(x => x.IsPropertyOfType(propertyType)).
                    ToList();

                CustomProperty.MergeProperties(customProperties, mergeList, propertyType);
            }

            if (Host != null && Host.ManagementEndpoint != null)
            {
                mergeList = Host.ManagementEndpoint.ManagementEndpointProperties.
                    Select(x => x as CustomProperty).
                    Where(x => x.IsPropertyOfType(propertyType)).
                    ToList();
                CustomProperty.MergeProperties(customProperties, mergeList, propertyType);
            }

            mergeList = VirtualMachineProperties.
                Select(x => x as CustomProperty).
                Where(x => x.IsRuntime).
                ToList();

            CustomProperty.MergeProperties(customProperties, mergeList, propertyType);

            mergeList = VirtualMachineProperties.
                Select(x => x as CustomProperty).
                Where(x => x.IsPropertyOfType(propertyType)).
                ToList();
            CustomProperty.MergeProperties(mergeList, customProperties, propertyType);
            return mergeList;
        }

        /// <summary>
        /// As this moves from profiles to blueprints, the order of prefrence moves from VM to blueprint
        /// as the source of truth. Right now we are favoring the values (in order from most authoritative to least):
        /// VM properties (builtin) > fabric endpoint > reservation > host > provisioning group > blueprint > profiles (by order filed priority)
        /// </summary>
        public CustomProperty GetPropertyHierarchically(string propertyName)
        {
            CustomProperty customProperty = null;

            Func<CustomProperty, string, bool> compareName = (p, n) => p.PropertyName.Equals(n, StringComparison.OrdinalIgnoreCase);

            Func<CustomProperty>[] hierarchy = new Func<CustomProperty>[]
            {
                 () => VirtualMachineProperties.Select(x => x as CustomProperty).
                       Where(x => x.IsRuntime && compareName(x, propertyName)).
                       FirstOrDefault(),
                () => Host!=null && Host.ManagementEndpoint!=null?Host.ManagementEndpoint.ManagementEndpointProperties.
                       Select(x => x as CustomProperty).
                       Where(x => compareName(x, propertyName)).
                       FirstOrDefault():null,
                () => HostReservation!=null?HostReservation.HostReservationProperties.
                       Select(x => x as CustomProperty).
                       Where(x => compareName(x, propertyName)).
                       FirstOrDefault():null,
                () => Host!=null?Host.HostProperties.Select(x => x as CustomProperty).
                       Where(x => compareName(x, propertyName)).
                       FirstOrDefault():null,
                // Prefer Provisioning group properties over blueprint properties. As the PG is a child of the Reservation, it had better be an override not the source of truth
                () => HostReservation!=null && HostReservation.ProvisioningGroup!=null?HostReservation.ProvisioningGroup.ProvisioningGroupProperties.
                       Select(x => x as CustomProperty).
                       Where(x => compareName(x, propertyName)).
                       FirstOrDefault():null,
                () => VirtualMachineTemplate!=null?VirtualMachineTemplate.VirtualMachineTemplateProperties.
                       Select(x => x as CustomProperty).
                       Where(x => compareName(x, propertyName)).
                       FirstOrDefault():null
            };

            foreach (var where in hierarchy)
            {
                customProperty = where();
                if (customProperty != null) break;
            }

            if (customProperty == null)
            {
                if (VirtualMachineTemplate != null)
                {
                    // Find the global profiles
                    CustomProperty order = VirtualMachineTemplate.
                        VirtualMachineTemplateProperties.
                        Select(p => p as CustomProperty).
                        Where(p => p.PropertyName == "__buildprofile_order").
                        FirstOrDefault();

                    System.Collections.Generic.List<Guid> globalProfileIds = CustomProperty.GetGuidList(order);
                    globalProfileIds.Reverse();
                    foreach (Guid id in globalProfileIds)
                    {
                        GlobalProfile gp = VirtualMachineTemplate.GlobalProfiles.Where(gpx => gpx.GlobalProfileID == id).FirstOrDefault();

                        if (gp != null)
                        {
                            customProperty = gp.GlobalProfileProperties.
                                Select(x => x as CustomProperty).
                                Where(x => compareName(x, propertyName)).
                                FirstOrDefault();
                            if (customProperty != null) break;
                        }
                    }
                }

                if (customProperty == null)
                {
                    customProperty = VirtualMachineProperties.
                                Select(x => x as CustomProperty).
                                Where(x => compareName(x, propertyName)).
                                FirstOrDefault();
                }
            }

            return customProperty;
        }
    }
    #endregion Entities
}
