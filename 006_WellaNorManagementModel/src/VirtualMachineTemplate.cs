namespace WellaNor.ManagementModel
{
    [System.Serializable()]
    [System.Data.Services.Common.DataServiceKeyAttribute("VirtualMachineTemplateID")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class VirtualMachineTemplate : object, System.ComponentModel.INotifyPropertyChanged
    {
        public ProvisioningGroup ProvisioningGroup { get; set; }
        public string TenantID { get; set; }
        public bool IsHidden { get; set; }

        
        private System.Collections.ObjectModel.Collection<VirtualMachineTemplate> _VirtualMachineTemplates1 = new System.Collections.ObjectModel.Collection<VirtualMachineTemplate>();

        private System.Collections.ObjectModel.Collection<GlobalProfile> _GlobalProfiles = new System.Collections.ObjectModel.Collection<GlobalProfile>();

        private System.Collections.ObjectModel.Collection<VirtualMachine> _VirtualMachines = new System.Collections.ObjectModel.Collection<VirtualMachine>();

        private System.Collections.ObjectModel.Collection<Request> _Requests = new System.Collections.ObjectModel.Collection<Request>();

        private System.Collections.ObjectModel.Collection<ProvisioningGroup> _ProvisioningGroups = new System.Collections.ObjectModel.Collection<ProvisioningGroup>();

        private System.Collections.ObjectModel.Collection<VirtualMachineTemplateProperty> _VirtualMachineTemplateProperties = new System.Collections.ObjectModel.Collection<VirtualMachineTemplateProperty>();
        
        private System.Collections.ObjectModel.Collection<MachineOperation> _MachineOperations = new System.Collections.ObjectModel.Collection<MachineOperation>();
        
        private System.Collections.ObjectModel.Collection<AppServiceComponentTemplate> _AppServiceComponentTemplates = new System.Collections.ObjectModel.Collection<AppServiceComponentTemplate>();
        
        private System.Guid _VirtualMachineTemplateID;
        
        private string _VirtualMachineTemplateName;
        
        private string _VirtualMachineTemplateDescription;
        
        private int _ExpireDays;
        
        private int _LeaseDays;
        
        private bool _Enabled;
        
        private bool _RequiresApproval;
        
        private bool _Master;
        
        private System.Nullable<long> _MemoryMB;
        
        private System.Nullable<long> _MemoryMaxMB;
        
        private System.Nullable<long> _DiskSize0GB;
        
        private System.Nullable<long> _DiskSizeMaxGB;
        
        private System.Nullable<int> _CPUCount;
        
        private System.Nullable<int> _CPUCountMax;
        
        private string _MachinePrefix;
        
        private System.Nullable<decimal> _Cost;
        
        private System.Nullable<long> _Flags;
        
        private string _Text1;
        
        private string _Text2;
        
        private System.Nullable<int> _MaxVMsPerUser;
        
        private bool _IsGlobal;
        
        private System.Nullable<System.DateTime> _RecCreationTime;
        
        private System.Nullable<System.DateTime> _RecDeleteTime;
        
        private System.Nullable<System.DateTime> _RecUpdateTime;
        
        private System.Nullable<System.Guid> _id;
        
        private System.Nullable<int> _LeaseDaysMax;
        
        private byte _BlueprintType;
        
        private byte _MachineType;
        
        private System.Nullable<int> _ReconfigureMaxDisks;
        
        private System.Nullable<int> _ReconfigureMaxNetworks;
        
        private bool _IsReconfigureAllowed;
        
        private System.Nullable<byte> _ReconfigureForceShutdown;
        
        private System.Nullable<byte> _ReconfigureExecutionSelector;
        
        private bool _EnableStoragePolicy;
        
        private System.Nullable<System.Guid> _DisplayIconId;
        
        private string _InterfaceTypeId;
        
        private bool _IsComponentOnly;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid VirtualMachineTemplateID
        {
            get
            {
                return this._VirtualMachineTemplateID;
            }
            set
            {
                if ((this._VirtualMachineTemplateID != value))
                {
                    this._VirtualMachineTemplateID = value;
                    this.OnPropertyChanged("VirtualMachineTemplateID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VirtualMachineTemplateName
        {
            get
            {
                return this._VirtualMachineTemplateName;
            }
            set
            {
                if ((this._VirtualMachineTemplateName != value))
                {
                    this._VirtualMachineTemplateName = value;
                    this.OnPropertyChanged("VirtualMachineTemplateName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VirtualMachineTemplateDescription
        {
            get
            {
                return this._VirtualMachineTemplateDescription;
            }
            set
            {
                if ((this._VirtualMachineTemplateDescription != value))
                {
                    this._VirtualMachineTemplateDescription = value;
                    this.OnPropertyChanged("VirtualMachineTemplateDescription");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ExpireDays
        {
            get
            {
                return this._ExpireDays;
            }
            set
            {
                if ((this._ExpireDays != value))
                {
                    this._ExpireDays = value;
                    this.OnPropertyChanged("ExpireDays");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LeaseDays
        {
            get
            {
                return this._LeaseDays;
            }
            set
            {
                if ((this._LeaseDays != value))
                {
                    this._LeaseDays = value;
                    this.OnPropertyChanged("LeaseDays");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                if ((this._Enabled != value))
                {
                    this._Enabled = value;
                    this.OnPropertyChanged("Enabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RequiresApproval
        {
            get
            {
                return this._RequiresApproval;
            }
            set
            {
                if ((this._RequiresApproval != value))
                {
                    this._RequiresApproval = value;
                    this.OnPropertyChanged("RequiresApproval");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Master
        {
            get
            {
                return this._Master;
            }
            set
            {
                if ((this._Master != value))
                {
                    this._Master = value;
                    this.OnPropertyChanged("Master");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> MemoryMB
        {
            get
            {
                return this._MemoryMB;
            }
            set
            {
                if ((this._MemoryMB != value))
                {
                    this._MemoryMB = value;
                    this.OnPropertyChanged("MemoryMB");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> MemoryMaxMB
        {
            get
            {
                return this._MemoryMaxMB;
            }
            set
            {
                if ((this._MemoryMaxMB != value))
                {
                    this._MemoryMaxMB = value;
                    this.OnPropertyChanged("MemoryMaxMB");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> DiskSize0GB
        {
            get
            {
                return this._DiskSize0GB;
            }
            set
            {
                if ((this._DiskSize0GB != value))
                {
                    this._DiskSize0GB = value;
                    this.OnPropertyChanged("DiskSize0GB");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> DiskSizeMaxGB
        {
            get
            {
                return this._DiskSizeMaxGB;
            }
            set
            {
                if ((this._DiskSizeMaxGB != value))
                {
                    this._DiskSizeMaxGB = value;
                    this.OnPropertyChanged("DiskSizeMaxGB");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> CPUCount
        {
            get
            {
                return this._CPUCount;
            }
            set
            {
                if ((this._CPUCount != value))
                {
                    this._CPUCount = value;
                    this.OnPropertyChanged("CPUCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> CPUCountMax
        {
            get
            {
                return this._CPUCountMax;
            }
            set
            {
                if ((this._CPUCountMax != value))
                {
                    this._CPUCountMax = value;
                    this.OnPropertyChanged("CPUCountMax");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MachinePrefix
        {
            get
            {
                return this._MachinePrefix;
            }
            set
            {
                if ((this._MachinePrefix != value))
                {
                    this._MachinePrefix = value;
                    this.OnPropertyChanged("MachinePrefix");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> Cost
        {
            get
            {
                return this._Cost;
            }
            set
            {
                if ((this._Cost != value))
                {
                    this._Cost = value;
                    this.OnPropertyChanged("Cost");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> Flags
        {
            get
            {
                return this._Flags;
            }
            set
            {
                if ((this._Flags != value))
                {
                    this._Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Text1
        {
            get
            {
                return this._Text1;
            }
            set
            {
                if ((this._Text1 != value))
                {
                    this._Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Text2
        {
            get
            {
                return this._Text2;
            }
            set
            {
                if ((this._Text2 != value))
                {
                    this._Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> MaxVMsPerUser
        {
            get
            {
                return this._MaxVMsPerUser;
            }
            set
            {
                if ((this._MaxVMsPerUser != value))
                {
                    this._MaxVMsPerUser = value;
                    this.OnPropertyChanged("MaxVMsPerUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsGlobal
        {
            get
            {
                return this._IsGlobal;
            }
            set
            {
                if ((this._IsGlobal != value))
                {
                    this._IsGlobal = value;
                    this.OnPropertyChanged("IsGlobal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> RecCreationTime
        {
            get
            {
                return this._RecCreationTime;
            }
            set
            {
                if ((this._RecCreationTime != value))
                {
                    this._RecCreationTime = value;
                    this.OnPropertyChanged("RecCreationTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> RecDeleteTime
        {
            get
            {
                return this._RecDeleteTime;
            }
            set
            {
                if ((this._RecDeleteTime != value))
                {
                    this._RecDeleteTime = value;
                    this.OnPropertyChanged("RecDeleteTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> RecUpdateTime
        {
            get
            {
                return this._RecUpdateTime;
            }
            set
            {
                if ((this._RecUpdateTime != value))
                {
                    this._RecUpdateTime = value;
                    this.OnPropertyChanged("RecUpdateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> id
        {
            get
            {
                return this._id;
            }
            set
            {
                if ((this._id != value))
                {
                    this._id = value;
                    this.OnPropertyChanged("id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> LeaseDaysMax
        {
            get
            {
                return this._LeaseDaysMax;
            }
            set
            {
                if ((this._LeaseDaysMax != value))
                {
                    this._LeaseDaysMax = value;
                    this.OnPropertyChanged("LeaseDaysMax");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte BlueprintType
        {
            get
            {
                return this._BlueprintType;
            }
            set
            {
                if ((this._BlueprintType != value))
                {
                    this._BlueprintType = value;
                    this.OnPropertyChanged("BlueprintType");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte MachineType
        {
            get
            {
                return this._MachineType;
            }
            set
            {
                if ((this._MachineType != value))
                {
                    this._MachineType = value;
                    this.OnPropertyChanged("MachineType");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ReconfigureMaxDisks
        {
            get
            {
                return this._ReconfigureMaxDisks;
            }
            set
            {
                if ((this._ReconfigureMaxDisks != value))
                {
                    this._ReconfigureMaxDisks = value;
                    this.OnPropertyChanged("ReconfigureMaxDisks");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ReconfigureMaxNetworks
        {
            get
            {
                return this._ReconfigureMaxNetworks;
            }
            set
            {
                if ((this._ReconfigureMaxNetworks != value))
                {
                    this._ReconfigureMaxNetworks = value;
                    this.OnPropertyChanged("ReconfigureMaxNetworks");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsReconfigureAllowed
        {
            get
            {
                return this._IsReconfigureAllowed;
            }
            set
            {
                if ((this._IsReconfigureAllowed != value))
                {
                    this._IsReconfigureAllowed = value;
                    this.OnPropertyChanged("IsReconfigureAllowed");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<byte> ReconfigureForceShutdown
        {
            get
            {
                return this._ReconfigureForceShutdown;
            }
            set
            {
                if ((this._ReconfigureForceShutdown != value))
                {
                    this._ReconfigureForceShutdown = value;
                    this.OnPropertyChanged("ReconfigureForceShutdown");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<byte> ReconfigureExecutionSelector
        {
            get
            {
                return this._ReconfigureExecutionSelector;
            }
            set
            {
                if ((this._ReconfigureExecutionSelector != value))
                {
                    this._ReconfigureExecutionSelector = value;
                    this.OnPropertyChanged("ReconfigureExecutionSelector");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableStoragePolicy
        {
            get
            {
                return this._EnableStoragePolicy;
            }
            set
            {
                if ((this._EnableStoragePolicy != value))
                {
                    this._EnableStoragePolicy = value;
                    this.OnPropertyChanged("EnableStoragePolicy");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> DisplayIconId
        {
            get
            {
                return this._DisplayIconId;
            }
            set
            {
                if ((this._DisplayIconId != value))
                {
                    this._DisplayIconId = value;
                    this.OnPropertyChanged("DisplayIconId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InterfaceTypeId
        {
            get
            {
                return this._InterfaceTypeId;
            }
            set
            {
                if ((this._InterfaceTypeId != value))
                {
                    this._InterfaceTypeId = value;
                    this.OnPropertyChanged("InterfaceTypeId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsComponentOnly
        {
            get
            {
                return this._IsComponentOnly;
            }
            set
            {
                if ((this._IsComponentOnly != value))
                {
                    this._IsComponentOnly = value;
                    this.OnPropertyChanged("IsComponentOnly");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<VirtualMachineTemplate> VirtualMachineTemplates1
        {
            get
            {
                return this._VirtualMachineTemplates1;
            }
            set
            {
                if ((value != null))
                {
                    this._VirtualMachineTemplates1 = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachineTemplate VirtualMachineTemplates2 { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowInfo WorkflowInfo { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<GlobalProfile> GlobalProfiles
        {
            get
            {
                return this._GlobalProfiles;
            }
            set
            {
                if ((value != null))
                {
                    this._GlobalProfiles = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<VirtualMachine> VirtualMachines
        {
            get
            {
                return this._VirtualMachines;
            }
            set
            {
                if ((value != null))
                {
                    this._VirtualMachines = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<Request> Requests
        {
            get
            {
                return this._Requests;
            }
            set
            {
                if ((value != null))
                {
                    this._Requests = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public HostReservationPolicy HostReservationPolicy { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<ProvisioningGroup> ProvisioningGroups
        {
            get
            {
                return this._ProvisioningGroups;
            }
            set
            {
                if ((value != null))
                {
                    this._ProvisioningGroups = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public ApprovalPolicy ApprovalPolicy { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<VirtualMachineTemplateProperty> VirtualMachineTemplateProperties
        {
            get
            {
                return this._VirtualMachineTemplateProperties;
            }
            set
            {
                if ((value != null))
                {
                    this._VirtualMachineTemplateProperties = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<MachineOperation> MachineOperations
        {
            get
            {
                return this._MachineOperations;
            }
            set
            {
                if ((value != null))
                {
                    this._MachineOperations = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<AppServiceComponentTemplate> AppServiceComponentTemplates
        {
            get
            {
                return this._AppServiceComponentTemplates;
            }
            set
            {
                if ((value != null))
                {
                    this._AppServiceComponentTemplates = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppServiceTemplate AppServiceTemplate { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public InterfaceType InterfaceType { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public const string SecurityDestroyHiddenPropertyName = "__menusecurity_destroy";
        
        public const string SecurityTurnOffHiddenPropertyName = "__menusecurity_turnoff";
        
        public const string SecurityTurnOnHiddenPropertyName = "__menusecurity_turnon";
        
        public const string SecurityReprovisionHiddenPropertyName = "__menusecurity_reprovision";
        
        public const string SecurityExpireHiddenPropertyName = "__menusecurity_expire";
        
        public const string SecurityJoinVCPropertyName = "__menusecurity_joinvc";
        
        public const string SecuritySnapshotManagerHiddenPropertyName = "__menusecurity_snapshotmanagement";

        public const string SecurityConnectMachineHiddenPropertyName = "__menusecurity_connect";

        public const string SecurityConnectVdiMachineHiddenPropertyName = "__menusecurity_connectVdi";
        
        public const string SecurityAddMachinesPropertyName = "__menusecurity_addmachines";

        public const string ApprovalProfileHiddenPropertyName = "__approvalprofile";
        
        public static readonly System.Guid ApprovalProfileGroupAdminValuePropertyValue = new System.Guid("E7C986BE-DE06-4b9f-AF18-C195FB769674");
        
        public const string ApprovalProfileGroupAdminTextPropertyName = "Default Approval (Group Manager)";
        
        public const string ApprovalProfileNoApprovalTextPropertyValue = "No Approval";
        
        public const string ApprovalPolicyCpuHiddenPropertyName = "__approval_cpu";
        
        public const string ApprovalPolicyMemoryHiddenPropertyName = "__approval_memory";
        
        public const string ApprovalPolicyDiskSizeHiddenPropertyName = "__approval_disksize";
        
        public const string ApprovalPolicyLeaseDaysHiddenPropertyName = "__approval_leasedays";
        
        public const string DisplayLocationHiddenPropertyName = "__displayLocationToUser";
        
        public const string MatchingPolicyCpuHiddenPropertyName = "__matching_cpu";
        
        public const string MatchingPolicyMemoryHiddenPropertyName = "__matching_memory";
        
        public const string VdiTypePropertyName = "VirtualMachine.VDI.Type";

        public const string SshPropertyName = "Machine.SSH";

        public const string CiscoServiceProfileTemplatePropertyName = "__cisco.ucs.serviceProfileTemplate";

        public const string CiscoBootPolicyPropertyName = "__cisco.ucs.bootPolicy";

        public const string ScvmmVhdPropertyName = "__vhd";

        public const string ScvmmIsoPropertyName = "__iso";

        public const string ScvmmHardwareProfilePropertyName = "__hardware_profile";
        
        public const string CloneFromPropertyName = "__clonefrom";
        
        public const string CloneFromIdPropertyName = "__clonefromid";

        public const string CloneSpecPropertyName = "__clonespec";
        
        public const string CloneTypePropertyName = "__Clone_Type";
        
        public const string CloneTypeLinkedPropertyValue = "Linked";

        public const string CloneTypeNetAppFlexClonePropertyValue = "NetAppFlexClone";
        
        public const string CloneSnapshotIdPropertyName = "__Clone_SnapshotId";
        
        public const string CloneSnapshotTextPropertyName = "__Clone_SnapshotText";
        
        public const string CloneSnapshotDeletePropertyName = "__Clone_DeleteSnapshotWithBlueprint";
        
        public const string TemplateBuildProfileOrder = "__buildprofile_order";
        
        public const string MaximumProvisionedMachinesPropertyName = "MaximumProvisionedMachines";
        
        public const string ApprovalProfilePropertyName = "Approval.Policy.Name";

        public const string VCloudAdvancedCapabilitiesPropertyName = "__VCloud.PAYG.AdvancedCapabilities";

        public const string KvmIsoPropertyName = "__kvm_iso";

        internal MachineTypeT MachineTypeT
        {
            get
            {
                return ((MachineTypeT)(this.MachineType));
            }
            set
            {
                this.MachineType = ((byte)(value));
            }
        }
        
        internal BlueprintTypeT BlueprintTypeT
        {
            get
            {
                return ((BlueprintTypeT)(this.BlueprintType));
            }
            set
            {
                this.BlueprintType = ((byte)(value));
            }
        }
    }
}
