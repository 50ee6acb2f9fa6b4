namespace WellaNor.ManagementModel
{
    /// <summary>
    /// There are no comments for Host in the schema.
    /// </summary>
    /// <KeyProperties>
    /// HostID
    /// </KeyProperties>
    [global::System.Data.Services.Common.DataServiceKeyAttribute("HostID")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class Host : global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties
        
        /// <summary>
        /// There are no comments for Property HostID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid HostID
        {
            // HostID is the key named in DataServiceKeyAttribute, which the data service client
            // uses to identify a Host.
            get
            {
                return this._HostID;
            }
            set
            {
                // The value is stored and reported only when it differs, so reassigning the
                // current value is silent. Every primitive setter below follows this rule.
                if (this._HostID != value)
                {
                    this._HostID = value;
                    // Listeners and bindings match on this literal, so it must stay equal to the
                    // property name if the property is renamed. The same holds for every
                    // OnPropertyChanged call in both classes.
                    this.OnPropertyChanged("HostID");
                }
            }
        }
        /// <summary>
        /// Each property keeps its value in a private field like this one. [Serializable] binary
        /// serialization writes these fields directly, while the data contract goes through the
        /// public properties marked DataMember.
        /// </summary>
        private global::System.Guid _HostID;
        
        /// <summary>
        /// There are no comments for Property PhysicalLocationID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Guid> PhysicalLocationID
        {
            get
            {
                return this._PhysicalLocationID;
            }
            set
            {
                // The lifted != treats two nulls as equal and null against any Guid as different.
                // Clearing an unset PhysicalLocationID therefore raises nothing, while clearing a
                // set one does.
                if (this._PhysicalLocationID != value)
                {
                    this._PhysicalLocationID = value;
                    this.OnPropertyChanged("PhysicalLocationID");
                }
            }
        }
        private global::System.Nullable<global::System.Guid> _PhysicalLocationID;
        
        /// <summary>
        /// There are no comments for Property HostName in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostName
        {
            get
            {
                return this._HostName;
            }
            set
            {
                // String != compares content ordinally, so assigning an equal string from another
                // instance raises nothing. A null and a non-null string always differ, so clearing
                // or first setting the name does raise the event.
                if (this._HostName != value)
                {
                    this._HostName = value;
                    this.OnPropertyChanged("HostName");
                }
            }
        }
        private string _HostName;
        
        /// <summary>
        /// There are no comments for Property HostComments in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostComments
        {
            get
            {
                return this._HostComments;
            }
            set
            {
                if (this._HostComments != value)
                {
                    this._HostComments = value;
                    this.OnPropertyChanged("HostComments");
                }
            }
        }
        private string _HostComments;
        
        /// <summary>
        /// There are no comments for Property HostOSType in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostOSType
        {
            get
            {
                return this._HostOSType;
            }
            set
            {
                if (this._HostOSType != value)
                {
                    this._HostOSType = value;
                    this.OnPropertyChanged("HostOSType");
                }
            }
        }
        private string _HostOSType;
        
        /// <summary>
        /// There are no comments for Property HostManufacturer in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostManufacturer
        {
            get
            {
                return this._HostManufacturer;
            }
            set
            {
                if (this._HostManufacturer != value)
                {
                    this._HostManufacturer = value;
                    this.OnPropertyChanged("HostManufacturer");
                }
            }
        }
        private string _HostManufacturer;
        
        /// <summary>
        /// There are no comments for Property HostModel in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostModel
        {
            get
            {
                return this._HostModel;
            }
            set
            {
                if (this._HostModel != value)
                {
                    this._HostModel = value;
                    this.OnPropertyChanged("HostModel");
                }
            }
        }
        private string _HostModel;
        
        /// <summary>
        /// There are no comments for Property HostUniqueID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostUniqueID
        {
            get
            {
                return this._HostUniqueID;
            }
            set
            {
                if (this._HostUniqueID != value)
                {
                    this._HostUniqueID = value;
                    this.OnPropertyChanged("HostUniqueID");
                }
            }
        }
        private string _HostUniqueID;
        
        /// <summary>
        /// There are no comments for Property IsCluster in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<bool> IsCluster
        {
            get
            {
                return this._IsCluster;
            }
            set
            {
                // IsCluster has three states: true, false and null. Nothing in this class keeps it
                // in step with ClusterChildHosts or ClusterHost.
                if (this._IsCluster != value)
                {
                    this._IsCluster = value;
                    this.OnPropertyChanged("IsCluster");
                }
            }
        }
        private global::System.Nullable<bool> _IsCluster;
        
        /// <summary>
        /// There are no comments for Property HostProcessors in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> HostProcessors
        {
            get
            {
                return this._HostProcessors;
            }
            set
            {
                // HostProcessors and HostProcessorSpeed are stored as given, with no check that
                // keeps them positive.
                if (this._HostProcessors != value)
                {
                    this._HostProcessors = value;
                    this.OnPropertyChanged("HostProcessors");
                }
            }
        }
        private global::System.Nullable<int> _HostProcessors;
        
        /// <summary>
        /// There are no comments for Property HostProcessorSpeed in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> HostProcessorSpeed
        {
            get
            {
                return this._HostProcessorSpeed;
            }
            set
            {
                if (this._HostProcessorSpeed != value)
                {
                    this._HostProcessorSpeed = value;
                    this.OnPropertyChanged("HostProcessorSpeed");
                }
            }
        }
        private global::System.Nullable<int> _HostProcessorSpeed;
        
        /// <summary>
        /// There are no comments for Property HostProcessorType in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostProcessorType
        {
            get
            {
                return this._HostProcessorType;
            }
            set
            {
                if (this._HostProcessorType != value)
                {
                    this._HostProcessorType = value;
                    this.OnPropertyChanged("HostProcessorType");
                }
            }
        }
        private string _HostProcessorType;
        
        /// <summary>
        /// There are no comments for Property RecCreationTime in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> RecCreationTime
        {
            get
            {
                return this._RecCreationTime;
            }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so a value that differs
                // from the stored one only in Kind fails this test and is neither stored nor
                // reported. RecDeleteTime and RecUpdateTime compare the same way.
                if (this._RecCreationTime != value)
                {
                    this._RecCreationTime = value;
                    this.OnPropertyChanged("RecCreationTime");
                }
            }
        }
        private global::System.Nullable<global::System.DateTime> _RecCreationTime;
        
        /// <summary>
        /// There are no comments for Property RecDeleteTime in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> RecDeleteTime
        {
            get
            {
                return this._RecDeleteTime;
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
        private global::System.Nullable<global::System.DateTime> _RecDeleteTime;
        
        /// <summary>
        /// There are no comments for Property RecUpdateTime in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> RecUpdateTime
        {
            get
            {
                return this._RecUpdateTime;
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
        private global::System.Nullable<global::System.DateTime> _RecUpdateTime;
        
        /// <summary>
        /// There are no comments for Property Flags in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> Flags
        {
            get
            {
                return this._Flags;
            }
            set
            {
                // Flags is passed through as a whole nullable long; no bits are read or set in
                // this class.
                if (this._Flags != value)
                {
                    this._Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }
        private global::System.Nullable<long> _Flags;
        
        /// <summary>
        /// There are no comments for Property Text1 in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text1
        {
            get
            {
                return this._Text1;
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
        private string _Text1;
        
        /// <summary>
        /// There are no comments for Property Text2 in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text2
        {
            get
            {
                return this._Text2;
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
        private string _Text2;
        
        /// <summary>
        /// There are no comments for Property HostStateID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<byte> HostStateID
        {
            get
            {
                return this._HostStateID;
            }
            set
            {
                // HostStateID holds a raw byte or null; this class gives no meaning to its values.
                if (this._HostStateID != value)
                {
                    this._HostStateID = value;
                    this.OnPropertyChanged("HostStateID");
                }
            }
        }
        private global::System.Nullable<byte> _HostStateID;
        
        /// <summary>
        /// There are no comments for Property HostTotalMemoryMB in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> HostTotalMemoryMB
        {
            get
            {
                return this._HostTotalMemoryMB;
            }
            set
            {
                if (this._HostTotalMemoryMB != value)
                {
                    this._HostTotalMemoryMB = value;
                    this.OnPropertyChanged("HostTotalMemoryMB");
                }
            }
        }
        private global::System.Nullable<long> _HostTotalMemoryMB;
        
        /// <summary>
        /// There are no comments for Property HostTotalStorageGB in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> HostTotalStorageGB
        {
            get
            {
                return this._HostTotalStorageGB;
            }
            set
            {
                if (this._HostTotalStorageGB != value)
                {
                    this._HostTotalStorageGB = value;
                    this.OnPropertyChanged("HostTotalStorageGB");
                }
            }
        }
        private global::System.Nullable<long> _HostTotalStorageGB;
        
        /// <summary>
        /// There are no comments for Property HostUsedMemoryMB in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> HostUsedMemoryMB
        {
            get
            {
                return this._HostUsedMemoryMB;
            }
            set
            {
                // No range check is made: negative values, or a used amount above
                // HostTotalMemoryMB, are stored and reported as given. The storage pair behaves
                // the same way.
                if (this._HostUsedMemoryMB != value)
                {
                    this._HostUsedMemoryMB = value;
                    this.OnPropertyChanged("HostUsedMemoryMB");
                }
            }
        }
        private global::System.Nullable<long> _HostUsedMemoryMB;
        
        /// <summary>
        /// There are no comments for Property HostUsedStorageGB in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> HostUsedStorageGB
        {
            get
            {
                return this._HostUsedStorageGB;
            }
            set
            {
                if (this._HostUsedStorageGB != value)
                {
                    this._HostUsedStorageGB = value;
                    this.OnPropertyChanged("HostUsedStorageGB");
                }
            }
        }
        private global::System.Nullable<long> _HostUsedStorageGB;
        
        /// <summary>
        /// There are no comments for Property IsVRMManaged in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<bool> IsVRMManaged
        {
            get
            {
                return this._IsVRMManaged;
            }
            set
            {
                if (this._IsVRMManaged != value)
                {
                    this._IsVRMManaged = value;
                    this.OnPropertyChanged("IsVRMManaged");
                }
            }
        }
        private global::System.Nullable<bool> _IsVRMManaged;
        
        /// <summary>
        /// There are no comments for Property HostDNSName in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostDNSName
        {
            get
            {
                return this._HostDNSName;
            }
            set
            {
                if (this._HostDNSName != value)
                {
                    this._HostDNSName = value;
                    this.OnPropertyChanged("HostDNSName");
                }
            }
        }
        private string _HostDNSName;
        
        /// <summary>
        /// There are no comments for Property MachineType in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte MachineType
        {
            // Unlike most columns, MachineType is not nullable. It reads 0 until assigned, so
            // assigning 0 to a fresh object raises nothing.
            get
            {
                return this._MachineType;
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
        private byte _MachineType;
        
        /// <summary>
        /// There are no comments for Property HostUuid in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostUuid
        {
            get
            {
                return this._HostUuid;
            }
            set
            {
                // HostUuid and HostUniqueID are separate strings; setting one leaves the other
                // unchanged.
                if (this._HostUuid != value)
                {
                    this._HostUuid = value;
                    this.OnPropertyChanged("HostUuid");
                }
            }
        }
        private string _HostUuid;
        
        /// <summary>
        /// There are no comments for Property AllocationType in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<byte> AllocationType
        {
            get
            {
                return this._AllocationType;
            }
            set
            {
                if (this._AllocationType != value)
                {
                    this._AllocationType = value;
                    this.OnPropertyChanged("AllocationType");
                }
            }
        }
        private global::System.Nullable<byte> _AllocationType;
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// There are no comments for ClusterChildHosts in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<Host> ClusterChildHosts
        {
            get
            {
                return this._ClusterChildHosts;
            }
            set
            {
                // A null assignment is ignored and the current collection stays in place, so
                // ClusterChildHosts reads as a list rather than null after construction. Replacing
                // the list raises no PropertyChanged, so listeners hear of neither the new list
                // nor its contents.
                if ((value != null))
                {
                    this._ClusterChildHosts = value;
                }
            }
        }
        /// <summary>
        /// The initializer runs only when the object is constructed. DataContractSerializer creates
        /// instances without running field initializers, so after such deserialization this field
        /// holds only what the payload supplied through the setter.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<Host> _ClusterChildHosts = new global::System.Collections.ObjectModel.Collection<Host>();
        
        /// <summary>
        /// There are no comments for ClusterHost in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Host ClusterHost
        {
            // Parent and child hosts point at each other through this property and
            // ClusterChildHosts. IsReference=true on the data contract writes each Host once and
            // refers back to it afterwards, which keeps that cycle from recursing during
            // serialization. Being an auto-property, it raises no PropertyChanged.
            get;
            set;
        }
        
        /// <summary>
        /// There are no comments for CostProfile in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public CostProfile CostProfile
        {
            // CostProfile, Agent, ManagementEndpoint, HostDiscovery and HostExt are single
            // references held as auto-properties. They may be null, and assigning them raises no
            // PropertyChanged.
            get;
            set;
        }
        
        /// <summary>
        /// There are no comments for HostReservations in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostReservation> HostReservations
        {
            get
            {
                return this._HostReservations;
            }
            set
            {
                if ((value != null))
                {
                    this._HostReservations = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<HostReservation> _HostReservations = new global::System.Collections.ObjectModel.Collection<HostReservation>();
        
        /// <summary>
        /// There are no comments for ResourcePools in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<ResourcePool> ResourcePools
        {
            get
            {
                return this._ResourcePools;
            }
            set
            {
                if ((value != null))
                {
                    this._ResourcePools = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<ResourcePool> _ResourcePools = new global::System.Collections.ObjectModel.Collection<ResourcePool>();
        
        /// <summary>
        /// There are no comments for VirtualMachines in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<VirtualMachine> VirtualMachines
        {
            get
            {
                return this._VirtualMachines;
            }
            set
            {
                if ((value != null))
                {
                    // The same null-ignoring rule as ClusterChildHosts applies: VirtualMachines
                    // can be replaced but not set to null. To empty it, clear the list in place.
                    this._VirtualMachines = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<VirtualMachine> _VirtualMachines = new global::System.Collections.ObjectModel.Collection<VirtualMachine>();
        
        /// <summary>
        /// There are no comments for Requests in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<Request> Requests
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
        private global::System.Collections.ObjectModel.Collection<Request> _Requests = new global::System.Collections.ObjectModel.Collection<Request>();
        
        /// <summary>
        /// There are no comments for Agent in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Agent Agent
        {
            get;
            set;
        }
        
        /// <summary>
        /// There are no comments for HostToStorages in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostToStorage> HostToStorages
        {
            get
            {
                return this._HostToStorages;
            }
            set
            {
                if ((value != null))
                {
                    this._HostToStorages = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<HostToStorage> _HostToStorages = new global::System.Collections.ObjectModel.Collection<HostToStorage>();
        
        /// <summary>
        /// There are no comments for HostNics in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostNic> HostNics
        {
            get
            {
                return this._HostNics;
            }
            set
            {
                if ((value != null))
                {
                    this._HostNics = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<HostNic> _HostNics = new global::System.Collections.ObjectModel.Collection<HostNic>();
        
        /// <summary>
        /// There are no comments for EnterpriseAdminGroups in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<EnterpriseAdminGroup> EnterpriseAdminGroups
        {
            get
            {
                return this._EnterpriseAdminGroups;
            }
            set
            {
                if ((value != null))
                {
                    this._EnterpriseAdminGroups = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<EnterpriseAdminGroup> _EnterpriseAdminGroups = new global::System.Collections.ObjectModel.Collection<EnterpriseAdminGroup>();
        
        /// <summary>
        /// There are no comments for HostProperties in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostProperty> HostProperties
        {
            get
            {
                return this._HostProperties;
            }
            set
            {
                if ((value != null))
                {
                    this._HostProperties = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<HostProperty> _HostProperties = new global::System.Collections.ObjectModel.Collection<HostProperty>();
        
        /// <summary>
        /// There are no comments for ManagementEndpoint in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public ManagementEndpoint ManagementEndpoint
        {
            get;
            set;
        }
        
        /// <summary>
        /// There are no comments for HostDiscovery in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public HostDiscovery HostDiscovery
        {
            get;
            set;
        }
        
        /// <summary>
        /// There are no comments for HostExt in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public HostExt HostExt
        {
            get;
            set;
        }
        
        /// <summary>
        /// There are no comments for HostToIsoes in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostToIso> HostToIsoes
        {
            get
            {
                return this._HostToIsoes;
            }
            set
            {
                if ((value != null))
                {
                    this._HostToIsoes = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<HostToIso> _HostToIsoes = new global::System.Collections.ObjectModel.Collection<HostToIso>();
        #endregion

        #region INotifyPropertyChanged Members
    
        /// <summary>
        /// Implement INotifyPropertyChanged interface to notify clients that a property value has changed
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of changed property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised while no handler is attached. Handlers run synchronously on the
            // thread that called the setter.
            if (this.PropertyChanged != null)
            {
                // The arguments carry only the name. Handlers read the new value back from the
                // sender, which already holds it because the field is assigned before this call.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Reads and writes go through MachineType, so a change is reported as "MachineType", never
        /// as "MachineTypeT". The cast accepts any byte, including values with no named member.
        /// Being internal and without DataMember, this property is not part of the data contract.
        /// </summary>
        internal MachineTypeT MachineTypeT { get { return (MachineTypeT)MachineType; } set { MachineType = (byte)value; } }

        /// <summary>
        /// Null maps to null in both directions; otherwise the byte and the enum carry the same
        /// number. For example, AllocationType 3 reads as (AllocationTypeT)3, and writing
        /// (AllocationTypeT)3 stores 3. Changes surface as "AllocationType".
        /// </summary>
        internal AllocationTypeT? AllocationTypeT { get { return AllocationType != null ? (AllocationTypeT?)AllocationType.Value : null; } set { AllocationType = value != null ? (byte)value : (byte?)null; } }

    }

    /// <summary>
    /// There are no comments for VirtualMachineProperty in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class VirtualMachineProperty : CustomProperty, global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties
        
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            // Id is the key named in DataServiceKeyAttribute, which the data service client uses
            // to identify a VirtualMachineProperty.
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private int _Id;
        
        /// <summary>
        /// There are no comments for Property PropertyName in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public override string PropertyName
        {
            get
            {
                return this._PropertyName;
            }
            set
            {
                // Nothing here keeps PropertyName unique among the properties of one
                // VirtualMachine.
                if (this._PropertyName != value)
                {
                    this._PropertyName = value;
                    this.OnPropertyChanged("PropertyName");
                }
            }
        }
        private string _PropertyName;
        
        /// <summary>
        /// There are no comments for Property PropertyValue in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public override string PropertyValue
        {
            get
            {
                return this._PropertyValue;
            }
            set
            {
                if (this._PropertyValue != value)
                {
                    this._PropertyValue = value;
                    this.OnPropertyChanged("PropertyValue");
                }
            }
        }
        private string _PropertyValue;
        
        /// <summary>
        /// There are no comments for Property IsHidden in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsHidden
        {
            get
            {
                return this._IsHidden;
            }
            set
            {
                if (this._IsHidden != value)
                {
                    this._IsHidden = value;
                    this.OnPropertyChanged("IsHidden");
                }
            }
        }
        private bool _IsHidden;
        
        /// <summary>
        /// There are no comments for Property IsRuntime in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsRuntime
        {
            get
            {
                return this._IsRuntime;
            }
            set
            {
                if (this._IsRuntime != value)
                {
                    this._IsRuntime = value;
                    this.OnPropertyChanged("IsRuntime");
                }
            }
        }
        private bool _IsRuntime;
        
        /// <summary>
        /// There are no comments for Property IsEncrypted in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsEncrypted
        {
            get
            {
                return this._IsEncrypted;
            }
            set
            {
                // Setting IsEncrypted only stores the flag; PropertyValue is kept and returned
                // exactly as assigned.
                if (this._IsEncrypted != value)
                {
                    this._IsEncrypted = value;
                    this.OnPropertyChanged("IsEncrypted");
                }
            }
        }
        private bool _IsEncrypted;
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// There are no comments for VirtualMachine in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachine VirtualMachine
        {
            // With IsReference=true, the serializer writes the referenced VirtualMachine once even
            // when it is reached again through its own properties. Assigning this reference raises
            // no PropertyChanged.
            get;
            set;
        }
        #endregion

        #region INotifyPropertyChanged Members
    
        /// <summary>
        /// Implement INotifyPropertyChanged interface to notify clients that a property value has changed
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of changed property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // This behaves like Host.OnPropertyChanged: with no handler attached the call does
            // nothing, and a raised event carries only the property name.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }

}
