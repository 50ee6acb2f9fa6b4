/*
 * Holds five entity classes that carry table rows between a data service and the client, each
 * keyed by the property named in its DataServiceKey attribute. Every scalar property writes a
 * private field and, only when the new value differs from the old one under that type's !=
 * operator, calls the class's own OnPropertyChanged, which raises PropertyChanged with the
 * property's name. Collection navigations keep a Collection that is created when the object is
 * constructed and is never replaced by null, while single-object navigations are plain
 * auto-properties; neither kind raises PropertyChanged. ManagementEndpoint points to a
 * ConnectionCredential through Credential, and ConnectionCredential lists endpoints in
 * ManagementEndpoints. Every data contract sets IsReference, so such shared or mutual links are
 * serialized once and referenced after that.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// EntityType mapping to Database table AppAppearance
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    public class AppAppearance : INotifyPropertyChanged
    {
        // No optimistic concurrency properties found on this entity
        public static readonly int StockLogoHeight = 64;
        /// <summary>
        /// Static readonly fields are initialized in the order they are written, so this reads
        /// StockLogoHeight after it has been set to 64, and MaxLogoHeight is 64 as well. Moving
        /// this line above StockLogoHeight would make it read the default value, leaving
        /// MaxLogoHeight at 0. Because these are readonly fields rather than const, callers read
        /// the value at run time instead of compiling it in.
        /// </summary>
        public static readonly int MaxLogoHeight = AppAppearance.StockLogoHeight;
        /// <summary>
        /// A fixed width of 262 that sits beside the height; the Logo setter below does not check
        /// the image against either bound.
        /// </summary>
        public static readonly int StockLogoWidth = 262;
    
        #region PRIMITIVE PROPERTIES
        /// <summary>
        /// Backing fields for the properties below. In this class they are read and written only
        /// through those properties, so every change passes through the compare-then-notify step.
        /// </summary>
        private int _Id;
        private string _AppName;
        private byte[] _Logo;
        private DateTime _LastUpdate;
        private bool _EnableStaticIPv4Service;
        private int _DefaultGridPageSize;
        private bool _EnableFlexCloneProvisioning;
        private bool _EnableComplexApprovals;
        private bool _EnableSnapshotManagement;
        private bool _EnableVirtualDataCenterSkill;
        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // The check skips the event when the value is unchanged: assigning 5 over 5 raises
                // nothing, while changing 5 to 6 raises PropertyChanged once with "Id".
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        [DataMember]
        public string AppName
        {
            get
            {
                return _AppName;
            }
            set
            {
                // String != compares contents, so assigning an equal string that was built
                // separately raises nothing. Changing null to "" counts as a change and raises the
                // event.
                if (_AppName != value)
                {
                    _AppName = value;
                    OnPropertyChanged("AppName");
                }
            }
        }
        [DataMember]
        public byte[] Logo
        {
            get
            {
                return _Logo;
            }
            set
            {
                // For an array, != compares references, not bytes. A new array holding identical
                // bytes still raises PropertyChanged, while editing bytes inside the current array
                // changes the logo with no notification, so only reassignment is observed.
                if (_Logo != value)
                {
                    _Logo = value;
                    OnPropertyChanged("Logo");
                }
            }
        }
        [DataMember]
        public DateTime LastUpdate
        {
            get
            {
                return _LastUpdate;
            }
            set
            {
                // DateTime equality compares ticks only. A value that differs from the stored one
                // only in Kind, local versus UTC, counts as unchanged and raises nothing.
                if (_LastUpdate != value)
                {
                    _LastUpdate = value;
                    OnPropertyChanged("LastUpdate");
                }
            }
        }
        [DataMember]
        public bool EnableStaticIPv4Service
        {
            get
            {
                return _EnableStaticIPv4Service;
            }
            set
            {
                // A new object starts with every flag false. Assigning false to a fresh instance
                // raises nothing, and the first true raises EnableStaticIPv4Service.
                if (_EnableStaticIPv4Service != value)
                {
                    _EnableStaticIPv4Service = value;
                    OnPropertyChanged("EnableStaticIPv4Service");
                }
            }
        }
        [DataMember]
        public int DefaultGridPageSize
        {
            get
            {
                return _DefaultGridPageSize;
            }
            set
            {
                // No range check is made: the setter stores and announces zero or a negative page
                // size just as it would 25.
                if (_DefaultGridPageSize != value)
                {
                    _DefaultGridPageSize = value;
                    OnPropertyChanged("DefaultGridPageSize");
                }
            }
        }
        [DataMember]
        public bool EnableFlexCloneProvisioning
        {
            get
            {
                return _EnableFlexCloneProvisioning;
            }
            set
            {
                if (_EnableFlexCloneProvisioning != value)
                {
                    _EnableFlexCloneProvisioning = value;
                    OnPropertyChanged("EnableFlexCloneProvisioning");
                }
            }
        }
        [DataMember]
        public bool EnableComplexApprovals
        {
            get
            {
                return _EnableComplexApprovals;
            }
            set
            {
                if (_EnableComplexApprovals != value)
                {
                    _EnableComplexApprovals = value;
                    OnPropertyChanged("EnableComplexApprovals");
                }
            }
        }
        [DataMember]
        public bool EnableSnapshotManagement
        {
            get
            {
                return _EnableSnapshotManagement;
            }
            set
            {
                if (_EnableSnapshotManagement != value)
                {
                    _EnableSnapshotManagement = value;
                    OnPropertyChanged("EnableSnapshotManagement");
                }
            }
        }
        [DataMember]
        public bool EnableVirtualDataCenterSkill
        {
            get
            {
                return _EnableVirtualDataCenterSkill;
            }
            set
            {
                if (_EnableVirtualDataCenterSkill != value)
                {
                    _EnableVirtualDataCenterSkill = value;
                    OnPropertyChanged("EnableVirtualDataCenterSkill");
                }
            }
        }
        #endregion
    
        #region NAVIGATION PROPERTIES
    
        #endregion
    
        #region INotifyPropertyChanged Members
    
        /// <summary>
        /// This is a field-like event, so it is null until the first handler subscribes.
        /// OnPropertyChanged tests for that case before invoking it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            // The delegate is copied to a local before the test. A handler removed on another
            // thread between the test and the call therefore cannot cause a
            // NullReferenceException, and the copied invocation list is the one that runs.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                // Handlers run synchronously on the thread that set the property, in subscription
                // order, before the setter returns. The field has already been updated at that
                // point, so an exception thrown by a handler leaves the new value in place and
                // propagates out of the setter.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        #endregion
    }
    
    /// <summary>
    /// EntityType mapping to Database table ConnectionCredential
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("CredentialID")]
    public class ConnectionCredential : INotifyPropertyChanged
    {
        // No optimistic concurrency properties found on this entity
        public static readonly Guid IntegratedGuid = Guid.Parse("75B941F4-A3CC-49B2-BF5A-95F288D52795");
    
        #region PRIMITIVE PROPERTIES
        /// <summary>
        /// The key named by DataServiceKey. Guid != compares by value, so an equal Guid parsed from
        /// text in a different letter case raises nothing. IntegratedGuid above is parsed once,
        /// when the class is first initialized, and nothing in this class compares it with this
        /// key.
        /// </summary>
        private Guid _CredentialID;
        private string _UserName;
        private string _Domain;
        /// <summary>
        /// Password is stored as received, like UserName and Domain; the setter does not transform
        /// the text or check its length.
        /// </summary>
        private string _Password;
        private string _Certificate;
        private string _CredentialName;
        private string _CredentialDescription;
        [DataMember]
        public Guid CredentialID
        {
            get
            {
                return _CredentialID;
            }
            set
            {
                if (_CredentialID != value)
                {
                    _CredentialID = value;
                    OnPropertyChanged("CredentialID");
                }
            }
        }
        [DataMember]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                if (_UserName != value)
                {
                    _UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }
        [DataMember]
        public string Domain
        {
            get
            {
                return _Domain;
            }
            set
            {
                if (_Domain != value)
                {
                    _Domain = value;
                    OnPropertyChanged("Domain");
                }
            }
        }
        [DataMember]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }
        [DataMember]
        public string Certificate
        {
            get
            {
                return _Certificate;
            }
            set
            {
                if (_Certificate != value)
                {
                    _Certificate = value;
                    OnPropertyChanged("Certificate");
                }
            }
        }
        [DataMember]
        public string CredentialName
        {
            get
            {
                return _CredentialName;
            }
            set
            {
                if (_CredentialName != value)
                {
                    _CredentialName = value;
                    OnPropertyChanged("CredentialName");
                }
            }
        }
        [DataMember]
        public string CredentialDescription
        {
            get
            {
                return _CredentialDescription;
            }
            set
            {
                if (_CredentialDescription != value)
                {
                    _CredentialDescription = value;
                    OnPropertyChanged("CredentialDescription");
                }
            }
        }
        #endregion
    
        #region NAVIGATION PROPERTIES
    
        /// <summary>
        /// Created together with the object, so a credential made with new starts with an empty,
        /// non-null EmailProfiles.
        /// </summary>
        private Collection<EmailProfile> _EmailProfiles = new Collection<EmailProfile>();
        [DataMember]
        /// <summary>
        /// Collection backed navigation property. Please do not replace with a new Collection instance since client change tracking
        /// will stop functioning.
        /// </summary>
        public Collection<EmailProfile> EmailProfiles
        {
            get
            {
                return _EmailProfiles;
            }
            set
            {
                // A null assignment is ignored rather than stored, so the previous collection
                // stays in place. A non-null assignment swaps the collection without raising
                // PropertyChanged, because this setter never calls OnPropertyChanged.
                if (value != null)
                {
                    _EmailProfiles = value; 
                }
            }
        }
    
        /// <summary>
        /// ManagementEndpoint.Credential points back to a credential, so a credential and its
        /// endpoints can reference each other. With IsReference on both data contracts, the
        /// serializer writes each object once and uses references for repeats instead of recursing
        /// through the cycle.
        /// </summary>
        private Collection<ManagementEndpoint> _ManagementEndpoints = new Collection<ManagementEndpoint>();
        [DataMember]
        /// <summary>
        /// Collection backed navigation property. Please do not replace with a new Collection instance since client change tracking
        /// will stop functioning.
        /// </summary>
        public Collection<ManagementEndpoint> ManagementEndpoints
        {
            get
            {
                return _ManagementEndpoints;
            }
            set
            {
                if (value != null)
                {
                    _ManagementEndpoints = value; 
                }
            }
        }
        #endregion
    
        #region INotifyPropertyChanged Members
    
        /// <summary>
        /// Each class declares its own event and helper, so a subscriber must attach to every
        /// object it wants to watch. Watching a credential reports nothing about its endpoints.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        #endregion
    }
    
    /// <summary>
    /// EntityType mapping to Database table HostReservationToStorage
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("HostReservationToStorageID")]
    public class HostReservationToStorage : INotifyPropertyChanged
    {
        // No optimistic concurrency properties found on this entity
    
        #region PRIMITIVE PROPERTIES
        private Guid _HostReservationToStorageID;
        /// <summary>
        /// These fields are nullable, so null is a distinct state and is not the same as 0 or
        /// false. Lifted != treats null and null as equal, and treats null versus any value as
        /// different.
        /// </summary>
        private int? _MaxVMsAttachedStorage;
        private int? _ReservationPriority;
        private bool? _Enabled;
        private long? _MaxCapacity;
        private long? _Flags;
        private bool? _IsFileLevelCloneEnabled;
        [DataMember]
        public Guid HostReservationToStorageID
        {
            get
            {
                return _HostReservationToStorageID;
            }
            set
            {
                if (_HostReservationToStorageID != value)
                {
                    _HostReservationToStorageID = value;
                    OnPropertyChanged("HostReservationToStorageID");
                }
            }
        }
        [DataMember]
        public int? MaxVMsAttachedStorage
        {
            get
            {
                return _MaxVMsAttachedStorage;
            }
            set
            {
                // A worked example of the lifted operator: null to null raises nothing, null to 0
                // raises MaxVMsAttachedStorage, and 0 back to null raises it again.
                if (_MaxVMsAttachedStorage != value)
                {
                    _MaxVMsAttachedStorage = value;
                    OnPropertyChanged("MaxVMsAttachedStorage");
                }
            }
        }
        [DataMember]
        public int? ReservationPriority
        {
            get
            {
                return _ReservationPriority;
            }
            set
            {
                if (_ReservationPriority != value)
                {
                    _ReservationPriority = value;
                    OnPropertyChanged("ReservationPriority");
                }
            }
        }
        [DataMember]
        public bool? Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Three states are kept: true, false and null. Setting false over null raises
                // Enabled, because false and null compare unequal.
                if (_Enabled != value)
                {
                    _Enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }
        [DataMember]
        public long? MaxCapacity
        {
            get
            {
                return _MaxCapacity;
            }
            set
            {
                // Only the whole value is compared, so changing from null to 0 is announced even
                // though no capacity amount has changed.
                if (_MaxCapacity != value)
                {
                    _MaxCapacity = value;
                    OnPropertyChanged("MaxCapacity");
                }
            }
        }
        [DataMember]
        public long? Flags
        {
            get
            {
                return _Flags;
            }
            set
            {
                // The whole 64-bit value is compared, so flipping any single bit raises Flags
                // once. No individual bit is interpreted here.
                if (_Flags != value)
                {
                    _Flags = value;
                    OnPropertyChanged("Flags");
                }
            }
        }
        [DataMember]
        public bool? IsFileLevelCloneEnabled
        {
            get
            {
                return _IsFileLevelCloneEnabled;
            }
            set
            {
                if (_IsFileLevelCloneEnabled != value)
                {
                    _IsFileLevelCloneEnabled = value;
                    OnPropertyChanged("IsFileLevelCloneEnabled");
                }
            }
        }
        #endregion
    
        #region NAVIGATION PROPERTIES
    
        /// <summary>
        /// The only collection navigation on this class. It starts empty and, like the others,
        /// ignores null assignments.
        /// </summary>
        private Collection<VirtualMachine> _VirtualMachines = new Collection<VirtualMachine>();
        [DataMember]
        /// <summary>
        /// Collection backed navigation property. Please do not replace with a new Collection instance since client change tracking
        /// will stop functioning.
        /// </summary>
        public Collection<VirtualMachine> VirtualMachines
        {
            get
            {
                return _VirtualMachines;
            }
            set
            {
                if (value != null)
                {
                    _VirtualMachines = value; 
                }
            }
        }
    
        /// <summary>
        /// This and the three navigations below hold a plain reference with no comparison and no
        /// event. Assigning a different object, or null, is invisible to PropertyChanged
        /// subscribers.
        /// </summary>
        [DataMember]
        public HostReservation HostReservation { get; set; }
    
        [DataMember]
        public HostToStorage HostToStorage { get; set; }
    
        [DataMember]
        public HostReservationToStorageStats HostReservationToStorageStats { get; set; }
    
        [DataMember]
        public HostStorageReservationPolicy HostStorageReservationPolicy { get; set; }
        #endregion
    
        #region INotifyPropertyChanged Members
    
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        #endregion
    }
    
    /// <summary>
    /// EntityType mapping to Database table ApprovalPolicy
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("PolicyId")]
    public class ApprovalPolicy : INotifyPropertyChanged
    {
        // No optimistic concurrency properties found on this entity
    
        #region PRIMITIVE PROPERTIES
        private Guid _PolicyId;
        /// <summary>
        /// Text and nullable flag fields are stored exactly as they are assigned, with no
        /// cross-field checks.
        /// </summary>
        private string _PolicyName;
        private string _PolicyDescription;
        private bool? _GroupAdminApproval;
        private string _XmlConfiguration;
        private bool? _EmailOwner;
        private bool? _EmailApprover;
        [DataMember]
        public Guid PolicyId
        {
            get
            {
                return _PolicyId;
            }
            set
            {
                if (_PolicyId != value)
                {
                    _PolicyId = value;
                    OnPropertyChanged("PolicyId");
                }
            }
        }
        [DataMember]
        public string PolicyName
        {
            get
            {
                return _PolicyName;
            }
            set
            {
                if (_PolicyName != value)
                {
                    _PolicyName = value;
                    OnPropertyChanged("PolicyName");
                }
            }
        }
        [DataMember]
        public string PolicyDescription
        {
            get
            {
                return _PolicyDescription;
            }
            set
            {
                if (_PolicyDescription != value)
                {
                    _PolicyDescription = value;
                    OnPropertyChanged("PolicyDescription");
                }
            }
        }
        [DataMember]
        public bool? GroupAdminApproval
        {
            get
            {
                return _GroupAdminApproval;
            }
            set
            {
                // A null GroupAdminApproval is kept apart from false. The change from null to
                // false is announced like any other change.
                if (_GroupAdminApproval != value)
                {
                    _GroupAdminApproval = value;
                    OnPropertyChanged("GroupAdminApproval");
                }
            }
        }
        [DataMember]
        public string XmlConfiguration
        {
            get
            {
                return _XmlConfiguration;
            }
            set
            {
                if (_XmlConfiguration != value)
                {
                    // XmlConfiguration is held as raw text that nothing here parses or validates,
                    // so malformed XML is stored and announced like any other string. Equality is
                    // by contents, so a whitespace-only difference counts as a change.
                    _XmlConfiguration = value;
                    OnPropertyChanged("XmlConfiguration");
                }
            }
        }
        [DataMember]
        public bool? EmailOwner
        {
            get
            {
                return _EmailOwner;
            }
            set
            {
                // EmailOwner and EmailApprover are set independently. No code in this class makes
                // either one depend on the other or on GroupAdminApproval.
                if (_EmailOwner != value)
                {
                    _EmailOwner = value;
                    OnPropertyChanged("EmailOwner");
                }
            }
        }
        [DataMember]
        public bool? EmailApprover
        {
            get
            {
                return _EmailApprover;
            }
            set
            {
                if (_EmailApprover != value)
                {
                    _EmailApprover = value;
                    OnPropertyChanged("EmailApprover");
                }
            }
        }
        #endregion
    
        #region NAVIGATION PROPERTIES
    
        /// <summary>
        /// The initializer runs when the policy is constructed with new. DataContractSerializer
        /// creates objects without running constructors or field initializers, so on a deserialized
        /// instance this field holds whatever the payload supplied.
        /// </summary>
        private Collection<VirtualMachineTemplate> _VirtualMachineTemplates = new Collection<VirtualMachineTemplate>();
        [DataMember]
        /// <summary>
        /// Collection backed navigation property. Please do not replace with a new Collection instance since client change tracking
        /// will stop functioning.
        /// </summary>
        public Collection<VirtualMachineTemplate> VirtualMachineTemplates
        {
            get
            {
                return _VirtualMachineTemplates;
            }
            set
            {
                if (value != null)
                {
                    _VirtualMachineTemplates = value; 
                }
            }
        }
        #endregion
    
        #region INotifyPropertyChanged Members
    
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        #endregion
    }
    
    /// <summary>
    /// EntityType mapping to Database table ManagementEndpoint
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("ManagementEndpointID")]
    public class ManagementEndpoint : INotifyPropertyChanged
    {
        // No optimistic concurrency properties found on this entity

        #region Endpoint Types

        public const string VCloudOrganizationPropertyName = "__vcloud.director.organization.name";

        /// <summary>
        /// These values are const, so they are compiled into any code that uses them, and changing
        /// one means recompiling those callers. String == is ordinal and case-sensitive, so
        /// "generic" would not equal GenericInterfaceType.
        /// </summary>
        public const string VSphereInterfaceType = "vSphere";
        public const string ScvmmInterfaceType = "Scvmm";
        public const string HyperVInterfaceType = "HyperV";
        public const string XenServerInterfaceType = "CitrixXen";
        public const string KvmInterfaceType = "Kvm";
        public const string GenericInterfaceType = "Generic";
        public const string TestAgentInterfaceType = "Test";
        public const string HPIlolInterfaceType = "HpIlo";
        public const string CiscoUCSMInterfaceType = "CiscoUcs";
        public const string DellIdracInterfaceType = "DellIdrac";
        public const string GenericPhysicalInterfaceType = "GenericPhysical";
        public const string EC2InterfaceType = "AmazonEC2";
        public const string VCloudInterfaceType = "vCloud";
        public const string VCloudComponentInterfaceType = "vCloudComponent";
        public const string NetAppOnTappInterfaceType = "NetAppOnTapp";
        public const string VCOInterfaceType = "vCO";
        public const string MultiMachineInterfaceType = "MultiMachine";
        #endregion

        #region Navigation Properties

        /// <summary>
        /// The collection navigations are created when the object is constructed; their public
        /// properties appear further down, under the second navigation region.
        /// </summary>
        private Collection<ManagementEndpointProperty> _ManagementEndpointProperties = new Collection<ManagementEndpointProperty>();
        private Collection<Storage> _Storages = new Collection<Storage>();
        private Collection<Host> _Hosts = new Collection<Host>();

        #endregion

        #region PRIMITIVE PROPERTIES
        private Guid _ManagementEndpointID;
        private string _ManagementUri;
        private string _ManagementEndpointName;
        private string _ManagementEndpointDescription;
        private string _InterfaceType;
        private string _DataCollectionStatus;
        /// <summary>
        /// A nullable id: null means no skill id is stored, which is distinct from an id of 0.
        /// </summary>
        private int? _VirtualDataCentreSkillId;
        [DataMember]
        public Guid ManagementEndpointID
        {
            get
            {
                return _ManagementEndpointID;
            }
            set
            {
                if (_ManagementEndpointID != value)
                {
                    _ManagementEndpointID = value;
                    OnPropertyChanged("ManagementEndpointID");
                }
            }
        }
        [DataMember]
        public string ManagementUri
        {
            get
            {
                return _ManagementUri;
            }
            set
            {
                // ManagementUri is kept as text and is never turned into a Uri here, so an address
                // that is not well formed is stored without error.
                if (_ManagementUri != value)
                {
                    _ManagementUri = value;
                    OnPropertyChanged("ManagementUri");
                }
            }
        }
        /// <summary>Thumbprint(s) of the endpoint's server certificate that are trusted.</summary>
        [DataMember]
        public string Certificate
        {
            get
            {
                return _Certificate;
            }
            set
            {
                // Equality is ordinal string comparison, so the same text in a different letter
                // case, or with extra spaces, counts as a change and raises Certificate.
                if (_Certificate != value)
                {
                    _Certificate = value;
                    OnPropertyChanged("Certificate");
                }
            }
        }
        private string _Certificate;
        /// <summary>Whether any server certificate of the endpoint is trusted.</summary>
        [DataMember]
        public bool? TrustAllCertificate
        {
            get
            {
                return _TrustAllCertificate;
            }
            set
            {
                // True, false and null are kept as three separate states. Nothing in this class
                // combines TrustAllCertificate with Certificate; any rule that uses both applies
                // outside these setters.
                if (_TrustAllCertificate != value)
                {
                    _TrustAllCertificate = value;
                    OnPropertyChanged("TrustAllCertificate");
                }
            }
        }
        private bool? _TrustAllCertificate;
        [DataMember]
        public string ManagementEndpointName
        {
            get
            {
                return _ManagementEndpointName;
            }
            set
            {
                if (_ManagementEndpointName != value)
                {
                    _ManagementEndpointName = value;
                    OnPropertyChanged("ManagementEndpointName");
                }
            }
        }
        [DataMember]
        public string ManagementEndpointDescription
        {
            get
            {
                return _ManagementEndpointDescription;
            }
            set
            {
                if (_ManagementEndpointDescription != value)
                {
                    _ManagementEndpointDescription = value;
                    OnPropertyChanged("ManagementEndpointDescription");
                }
            }
        }
        [DataMember]
        public string InterfaceType
        {
            get
            {
                return _InterfaceType;
            }
            set
            {
                // The setter accepts any string and does not check it against the constants at the
                // top of the class. The InterfaceTypeInfo navigation below is set separately and
                // is not derived from this text.
                if (_InterfaceType != value)
                {
                    _InterfaceType = value;
                    OnPropertyChanged("InterfaceType");
                }
            }
        }
        [DataMember]
        public string DataCollectionStatus
        {
            get
            {
                return _DataCollectionStatus;
            }
            set
            {
                if (_DataCollectionStatus != value)
                {
                    _DataCollectionStatus = value;
                    OnPropertyChanged("DataCollectionStatus");
                }
            }
        }
        [DataMember]
        public int? VirtualDataCentreSkillId
        {
            get
            {
                return _VirtualDataCentreSkillId;
            }
            set
            {
                if (_VirtualDataCentreSkillId != value)
                {
                    _VirtualDataCentreSkillId = value;
                    OnPropertyChanged("VirtualDataCentreSkillId");
                }
            }
        }
        #endregion

        #region NAVIGATION PROPERTIES

        [DataMember]
        /// <summary>
        /// Collection backed navigation property. Please do not replace with a new Collection instance since client change tracking
        /// will stop functioning.
        /// </summary>
        public Collection<ManagementEndpointProperty> ManagementEndpointProperties
        {
            get
            {
                return _ManagementEndpointProperties;
            }
            set
            {
                if (value != null)
                {
                    // A null assignment is ignored here too, keeping the current collection. A
                    // replacement raises no PropertyChanged.
                    _ManagementEndpointProperties = value; 
                }
            }
        }
    
        [DataMember]
        /// <summary>
        /// Collection backed navigation property. Please do not replace with a new Collection instance since client change tracking
        /// will stop functioning.
        /// </summary>
        public Collection<Storage> Storages
        {
            get
            {
                return _Storages;
            }
            set
            {
                if (value != null)
                {
                    _Storages = value; 
                }
            }
        }
    
        /// <summary>
        /// PhysicalController and Credential are plain auto-properties: reassigning them raises no
        /// PropertyChanged, and nothing here keeps Credential.ManagementEndpoints in step with this
        /// reference.
        /// </summary>
        [DataMember]
        public PhysicalController PhysicalController { get; set; }
    
        [DataMember]
        public ConnectionCredential Credential { get; set; }
    
        [DataMember]
        /// <summary>
        /// Collection backed navigation property. Please do not replace with a new Collection instance since client change tracking
        /// will stop functioning.
        /// </summary>
        public Collection<Host> Hosts
        {
            get
            {
                return _Hosts;
            }
            set
            {
                if (value != null)
                {
                    // Ignoring null keeps Hosts non-null on any endpoint built with new, so
                    // callers can enumerate it without a null check.
                    _Hosts = value; 
                }
            }
        }
    
        /// <summary>
        /// InterfaceTypeInfo is the only input that EndpointTypeT reads; the InterfaceType string
        /// is not consulted for it.
        /// </summary>
        [DataMember]
        public InterfaceType InterfaceTypeInfo { get; set; }
        #endregion
    
        #region Unmapped Class Extensions

        /// <summary>
        /// Computed on every read and never stored. As an internal member without DataMember, it is
        /// left out of the data contract and is visible only inside this assembly. With no
        /// InterfaceTypeInfo the result is Generic; otherwise InterfaceTypeInfo.EndpointType is
        /// cast to EndpointTypeT.
        /// </summary>
        internal EndpointTypeT EndpointTypeT
        {
            get
            {
                return InterfaceTypeInfo == null
                           ? ManagementModel.EndpointTypeT.Generic
                           : (EndpointTypeT)InterfaceTypeInfo.EndpointType;
            }
        }
        #endregion
    
        #region INotifyPropertyChanged Members
    
        /// <summary>
        /// As in the other four classes, only the scalar setters raise this event. Collection
        /// navigations, the navigation auto-properties and EndpointTypeT change silently.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        #endregion
    }
}
