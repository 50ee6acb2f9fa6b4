namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// There are no comments for HostReservation in the schema.
    /// </summary>
    [DataContractAttribute(IsReference = true)]
    [DataServiceKeyAttribute("HostReservationID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class HostReservation : INotifyPropertyChanged
    {
        private System.Guid _HostReservationID;

        private string _HostReservationName;

        private Nullable<bool> _Enabled = default(Nullable<bool>);

        private Nullable<long> _ReservationMemorySizeMB = default(Nullable<long>);

        private Nullable<long> _ReservationStorageSizeGB = default(Nullable<long>);

public const string StorageLimitName = "storage";

public const string MemoryLimitName = "memory";

public const string CpuLimitName = "cpu";

public const string MachinelimitName = "machine";

public const string AlertTypeName = "hostReservation";

        private Nullable<int> _MaxVMsPowerOn = default(Nullable<int>);

        private Nullable<int> _MaxVMsCreate = default(Nullable<int>);

        private Nullable<long> _Flags = default(Nullable<long>);

        private string _Text1;

        private string _Text2;

        private Nullable<int> _ReservationPriority = default(Nullable<int>);

        private Nullable<byte> _StorageAllocationPolicyID = default(Nullable<byte>);

        private Nullable<int> _CurrentStorageAllocationIndex = default(Nullable<int>);

        private Nullable<int> _CurrentNetworkAllocationIndex = default(Nullable<int>);

        private Nullable<System.Guid> _id = default(Nullable<System.Guid>);

        private Nullable<bool> _IsFileLevelCloningEnabled = default(Nullable<bool>);

        private byte _MachineType = default(byte);

        private Host _Host;

        private ResourcePool _ResourcePool;

        private Collection<global::WellaNor.ManagementModel.VirtualMachine> _VirtualMachines = new Collection<global::WellaNor.ManagementModel.VirtualMachine>();

        private ProvisioningGroup _ProvisioningGroup;

        private HostReservationPolicy _HostReservationPolicy;

        private Collection<global::WellaNor.ManagementModel.HostReservationToStorage> _HostReservationToStorages = new Collection<global::WellaNor.ManagementModel.HostReservationToStorage>();

        private Collection<global::WellaNor.ManagementModel.HostReservationProperty> _HostReservationProperties = new Collection<global::WellaNor.ManagementModel.HostReservationProperty>();

        private Collection<global::WellaNor.ManagementModel.HostNicToReservation> _HostNicToReservations = new Collection<global::WellaNor.ManagementModel.HostNicToReservation>();

        private HostReservationStats _HostReservationStats;

        private global::WellaNor.ManagementModel.Alert _Alert;

        #region Primitive Properties
        /// <summary>
        /// There are no comments for Property HostReservationID in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public System.Guid HostReservationID
        {
            get
            {
                return this._HostReservationID;
            }
            set
            {
                if ((this._HostReservationID != value))
                {
                    this._HostReservationID = value;
                    this.OnPropertyChanged("HostReservationID");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property HostReservationName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string HostReservationName
        {
            get
            {
                return this._HostReservationName;
            }
            set
            {
                if ((this._HostReservationName != value))
                {
                    this._HostReservationName = value;
                    this.OnPropertyChanged("HostReservationName");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property Enabled in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<bool> Enabled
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

        /// <summary>
        /// There are no comments for Property ReservationMemorySizeMB in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<long> ReservationMemorySizeMB
        {
            get
            {
                return this._ReservationMemorySizeMB;
            }
            set
            {
                if ((this._ReservationMemorySizeMB != value))
                {
                    this._ReservationMemorySizeMB = value;
                    this.OnPropertyChanged("ReservationMemorySizeMB");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property ReservationStorageSizeGB in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<long> ReservationStorageSizeGB
        {
            get
            {
                return this._ReservationStorageSizeGB;
            }
            set
            {
                if ((this._ReservationStorageSizeGB != value))
                {
                    this._ReservationStorageSizeGB = value;
                    this.OnPropertyChanged("ReservationStorageSizeGB");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property MaxVMsPowerOn in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<int> MaxVMsPowerOn
        {
            get
            {
                return this._MaxVMsPowerOn;
            }
            set
            {
                if ((this._MaxVMsPowerOn != value))
                {
                    this._MaxVMsPowerOn = value;
                    this.OnPropertyChanged("MaxVMsPowerOn");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property MaxVMsCreate in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<int> MaxVMsCreate
        {
            get
            {
                return this._MaxVMsCreate;
            }
            set
            {
                if ((this._MaxVMsCreate != value))
                {
                    this._MaxVMsCreate = value;
                    this.OnPropertyChanged("MaxVMsCreate");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property Flags in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<long> Flags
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

        /// <summary>
        /// There are no comments for Property Text1 in the schema.
        /// </summary>
        [DataMemberAttribute()]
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

        /// <summary>
        /// There are no comments for Property Text2 in the schema.
        /// </summary>
        [DataMemberAttribute()]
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

        /// <summary>
        /// There are no comments for Property ReservationPriority in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<int> ReservationPriority
        {
            get
            {
                return this._ReservationPriority;
            }
            set
            {
                if ((this._ReservationPriority != value))
                {
                    this._ReservationPriority = value;
                    this.OnPropertyChanged("ReservationPriority");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property StorageAllocationPolicyID in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<byte> StorageAllocationPolicyID
        {
            get
            {
                return this._StorageAllocationPolicyID;
            }
            set
            {
                if ((this._StorageAllocationPolicyID != value))
                {
                    this._StorageAllocationPolicyID = value;
                    this.OnPropertyChanged("StorageAllocationPolicyID");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property CurrentStorageAllocationIndex in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<int> CurrentStorageAllocationIndex
        {
            get
            {
                return this._CurrentStorageAllocationIndex;
            }
            set
            {
                if ((this._CurrentStorageAllocationIndex != value))
                {
                    this._CurrentStorageAllocationIndex = value;
                    this.OnPropertyChanged("CurrentStorageAllocationIndex");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property CurrentNetworkAllocationIndex in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<int> CurrentNetworkAllocationIndex
        {
            get
            {
                return this._CurrentNetworkAllocationIndex;
            }
            set
            {
                if ((this._CurrentNetworkAllocationIndex != value))
                {
                    this._CurrentNetworkAllocationIndex = value;
                    this.OnPropertyChanged("CurrentNetworkAllocationIndex");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property id in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<System.Guid> id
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

        /// <summary>
        /// There are no comments for Property IsFileLevelCloningEnabled in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<bool> IsFileLevelCloningEnabled
        {
            get
            {
                return this._IsFileLevelCloningEnabled;
            }
            set
            {
                if ((this._IsFileLevelCloningEnabled != value))
                {
                    this._IsFileLevelCloningEnabled = value;
                    this.OnPropertyChanged("IsFileLevelCloningEnabled");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property MachineType in the schema.
        /// </summary>
        [DataMemberAttribute()]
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
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for Host in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Host Host
        {
            get
            {
                return this._Host;
            }
            set
            {
                this._Host = value;
            }
        }

        /// <summary>
        /// There are no comments for ResourcePool in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public ResourcePool ResourcePool
        {
            get
            {
                return this._ResourcePool;
            }
            set
            {
                this._ResourcePool = value;
            }
        }

        /// <summary>
        /// There are no comments for VirtualMachines in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.VirtualMachine> VirtualMachines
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

        /// <summary>
        /// There are no comments for ProvisioningGroup in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public ProvisioningGroup ProvisioningGroup
        {
            get
            {
                return this._ProvisioningGroup;
            }
            set
            {
                this._ProvisioningGroup = value;
            }
        }

        /// <summary>
        /// There are no comments for HostReservationPolicy in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public HostReservationPolicy HostReservationPolicy
        {
            get
            {
                return this._HostReservationPolicy;
            }
            set
            {
                this._HostReservationPolicy = value;
            }
        }

        /// <summary>
        /// There are no comments for HostReservationToStorages in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.HostReservationToStorage> HostReservationToStorages
        {
            get
            {
                return this._HostReservationToStorages;
            }
            set
            {
                if ((value != null))
                {
                    this._HostReservationToStorages = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for HostReservationProperties in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.HostReservationProperty> HostReservationProperties
        {
            get
            {
                return this._HostReservationProperties;
            }
            set
            {
                if ((value != null))
                {
                    this._HostReservationProperties = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for HostNicToReservations in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.HostNicToReservation> HostNicToReservations
        {
            get
            {
                return this._HostNicToReservations;
            }
            set
            {
                if ((value != null))
                {
                    this._HostNicToReservations = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for HostReservationStats in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public HostReservationStats HostReservationStats
        {
            get
            {
                return this._HostReservationStats;
            }
            set
            {
                this._HostReservationStats = value;
            }
        }

        /// <summary>
        /// There are no comments for Alert in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.Alert Alert
        {
            get
            {
                return this._Alert;
            }
            set
            {
                this._Alert = value;
            }
        }
        #endregion
        /// <summary>
        /// This event is raised when the value of the property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This method is called when the value of any property is changed
        /// </summary>
        /// <param name="propertyName">The name of the property whose value is changed</param>
        private void OnPropertyChanged(String propertyName)
        {
            if((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// There are no comments for MachineTypeT in the schema.
        /// </summary>
        internal global::WellaNor.ManagementModel.MachineTypeT MachineTypeT
        {
            get
            {
                return ((global::WellaNor.ManagementModel.MachineTypeT)(this.MachineType));
            }
            set
            {
                this.MachineType = ((byte)(value));
            }
        }
    }
}
