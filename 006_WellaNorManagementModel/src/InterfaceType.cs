using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Services.Common;
using System.Data.Services.Client;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
namespace WellaNor.ManagementModel
{
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.InterfaceType in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("InterfaceTypeId")]
    [DataContract(IsReference=true)]
    [Serializable()]
    public class InterfaceType : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a new InterfaceType object.
        /// </summary>
        public InterfaceType()
        {}
        private string _InterfaceTypeId;
        private byte _EndpointType;
        private string _DisplayName;
        private string _Description;
        private string _Url;
        private bool _IntegratedSecurity;
        private bool _HasEndpoints;
        private bool _HasReservations;
        private bool _HasBlueprints;
        
        /// <summary>
        /// There are no comments for Property InterfaceTypeId in the schema.
        /// </summary>
        [DataMember()]
        public string InterfaceTypeId
        {
            get
            {
                return _InterfaceTypeId;
            }
            set
            {
                if (this._InterfaceTypeId != value)
                {
                    this._InterfaceTypeId = value;
                    this.OnPropertyChanged("InterfaceTypeId");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property EndpointType in the schema.
        /// </summary>
        [DataMember()]
        public byte EndpointType
        {
            get
            {
                return _EndpointType;
            }
            set
            {
                if (this._EndpointType != value)
                {
                    this._EndpointType = value;
                    this.OnPropertyChanged("EndpointType");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property DisplayName in the schema.
        /// </summary>
        [DataMember()]
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                if (this._DisplayName != value)
                {
                    this._DisplayName = value;
                    this.OnPropertyChanged("DisplayName");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Url in the schema.
        /// </summary>
        [DataMember()]
        public string Url
        {
            get
            {
                return _Url;
            }
            set
            {
                if (this._Url != value)
                {
                    this._Url = value;
                    this.OnPropertyChanged("Url");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IntegratedSecurity in the schema.
        /// </summary>
        [DataMember()]
        public bool IntegratedSecurity
        {
            get
            {
                return _IntegratedSecurity;
            }
            set
            {
                if (this._IntegratedSecurity != value)
                {
                    this._IntegratedSecurity = value;
                    this.OnPropertyChanged("IntegratedSecurity");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property HasEndpoints in the schema.
        /// </summary>
        [DataMember()]
        public bool HasEndpoints
        {
            get
            {
                return _HasEndpoints;
            }
            set
            {
                if (this._HasEndpoints != value)
                {
                    this._HasEndpoints = value;
                    this.OnPropertyChanged("HasEndpoints");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property HasReservations in the schema.
        /// </summary>
        [DataMember()]
        public bool HasReservations
        {
            get
            {
                return _HasReservations;
            }
            set
            {
                if (this._HasReservations != value)
                {
                    this._HasReservations = value;
                    this.OnPropertyChanged("HasReservations");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property HasBlueprints in the schema.
        /// </summary>
        [DataMember()]
        public bool HasBlueprints
        {
            get
            {
                return _HasBlueprints;
            }
            set
            {
                if (this._HasBlueprints != value)
                {
                    this._HasBlueprints = value;
                    this.OnPropertyChanged("HasBlueprints");
                }
            }
        }
        private Collection<ManagementEndpoint> _ManagementEndpoints = new Collection<ManagementEndpoint>();
        /// <summary>
        /// There are no comments for Property ManagementEndpoints in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementEndpoint> ManagementEndpoints
        {
            get
            {
                return _ManagementEndpoints;
            }
            set
            {
                if ((value != null))
                {
                    this._ManagementEndpoints = value;
                }
            }
        }
        private Collection<VirtualMachineTemplate> _VirtualMachineTemplates = new Collection<VirtualMachineTemplate>();
        /// <summary>
        /// There are no comments for Property VirtualMachineTemplates in the schema.
        /// </summary>
        [DataMember()]
        public Collection<VirtualMachineTemplate> VirtualMachineTemplates
        {
            get
            {
                return _VirtualMachineTemplates;
            }
            set
            {
                if ((value != null))
                {
                    this._VirtualMachineTemplates = value;
                }
            }
        }
        private Collection<HostExt> _HostExt = new Collection<HostExt>();
        /// <summary>
        /// There are no comments for Property HostExt in the schema.
        /// </summary>
        [DataMember()]
        public Collection<HostExt> HostExt
        {
            get
            {
                return _HostExt;
            }
            set
            {
                if ((value != null))
                {
                    this._HostExt = value;
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.VMSnapshot in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [DataContract(IsReference=true)]
    [Serializable()]
    public class VMSnapshot : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a new VMSnapshot object.
        /// </summary>
        public VMSnapshot()
        {}
        private int _Id;
        private int _ExternalSnapshotId;
        private string _Name;
        private string _Description;
        private DateTime _CreatedDatetime;
        private Nullable<bool> _IsCurrentSnapshot;
        private Nullable<bool> _IsMemorySnapshot;
        
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return _Id;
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
        /// <summary>
        /// There are no comments for Property ExternalSnapshotId in the schema.
        /// </summary>
        [DataMember()]
        public int ExternalSnapshotId
        {
            get
            {
                return _ExternalSnapshotId;
            }
            set
            {
                if (this._ExternalSnapshotId != value)
                {
                    this._ExternalSnapshotId = value;
                    this.OnPropertyChanged("ExternalSnapshotId");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property CreatedDatetime in the schema.
        /// </summary>
        [DataMember()]
        public DateTime CreatedDatetime
        {
            get
            {
                return _CreatedDatetime;
            }
            set
            {
                if (this._CreatedDatetime != value)
                {
                    this._CreatedDatetime = value;
                    this.OnPropertyChanged("CreatedDatetime");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IsCurrentSnapshot in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<bool> IsCurrentSnapshot
        {
            get
            {
                return _IsCurrentSnapshot;
            }
            set
            {
                if (this._IsCurrentSnapshot != value)
                {
                    this._IsCurrentSnapshot = value;
                    this.OnPropertyChanged("IsCurrentSnapshot");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IsMemorySnapshot in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<bool> IsMemorySnapshot
        {
            get
            {
                return _IsMemorySnapshot;
            }
            set
            {
                if (this._IsMemorySnapshot != value)
                {
                    this._IsMemorySnapshot = value;
                    this.OnPropertyChanged("IsMemorySnapshot");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property VirtualMachine in the schema.
        /// </summary>
        [DataMember()]
        public VirtualMachine VirtualMachine
        {
            get;
            set;
        }
        private Collection<VMSnapshot> _Children = new Collection<VMSnapshot>();
        /// <summary>
        /// There are no comments for Property Children in the schema.
        /// </summary>
        [DataMember()]
        public Collection<VMSnapshot> Children
        {
            get
            {
                return _Children;
            }
            set
            {
                if ((value != null))
                {
                    this._Children = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Parent in the schema.
        /// </summary>
        [DataMember()]
        public VMSnapshot Parent
        {
            get;
            set;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.AlertEmailAddress in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [DataContract(IsReference=true)]
    [Serializable()]
    public class AlertEmailAddress : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a new AlertEmailAddress object.
        /// </summary>
        public AlertEmailAddress()
        {}
        private int _Id;
        private string _EmailAddress;
        
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return _Id;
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
        /// <summary>
        /// There are no comments for Property EmailAddress in the schema.
        /// </summary>
        [DataMember()]
        public string EmailAddress
        {
            get
            {
                return _EmailAddress;
            }
            set
            {
                if (this._EmailAddress != value)
                {
                    this._EmailAddress = value;
                    this.OnPropertyChanged("EmailAddress");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Alert in the schema.
        /// </summary>
        [DataMember()]
        public Alert Alert
        {
            get;
            set;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.AlertItem in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [DataContract(IsReference=true)]
    [Serializable()]
    public class AlertItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a new AlertItem object.
        /// </summary>
        public AlertItem()
        {}
        private int _Id;
        private string _PropertyName;
        private int _ValueLimit;
        
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return _Id;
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
        /// <summary>
        /// There are no comments for Property PropertyName in the schema.
        /// </summary>
        [DataMember()]
        public string PropertyName
        {
            get
            {
                return _PropertyName;
            }
            set
            {
                if (this._PropertyName != value)
                {
                    this._PropertyName = value;
                    this.OnPropertyChanged("PropertyName");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property ValueLimit in the schema.
        /// </summary>
        [DataMember()]
        public int ValueLimit
        {
            get
            {
                return _ValueLimit;
            }
            set
            {
                if (this._ValueLimit != value)
                {
                    this._ValueLimit = value;
                    this.OnPropertyChanged("ValueLimit");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Alert in the schema.
        /// </summary>
        [DataMember()]
        public Alert Alert
        {
            get;
            set;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.Alert in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [DataContract(IsReference=true)]
    [Serializable()]
    public class Alert : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a new Alert object.
        /// </summary>
        public Alert()
        {}
        private int _Id;
        private string _AlertType;
        private bool _EnableAlert;
        private int _SendingFrequency;
        private Nullable<DateTime> _NotificationLastSentDate;
        private bool _SendEmailToAdmin;
        
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return _Id;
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
        /// <summary>
        /// There are no comments for Property AlertType in the schema.
        /// </summary>
        [DataMember()]
        public string AlertType
        {
            get
            {
                return _AlertType;
            }
            set
            {
                if (this._AlertType != value)
                {
                    this._AlertType = value;
                    this.OnPropertyChanged("AlertType");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property EnableAlert in the schema.
        /// </summary>
        [DataMember()]
        public bool EnableAlert
        {
            get
            {
                return _EnableAlert;
            }
            set
            {
                if (this._EnableAlert != value)
                {
                    this._EnableAlert = value;
                    this.OnPropertyChanged("EnableAlert");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property SendingFrequency in the schema.
        /// </summary>
        [DataMember()]
        public int SendingFrequency
        {
            get
            {
                return _SendingFrequency;
            }
            set
            {
                if (this._SendingFrequency != value)
                {
                    this._SendingFrequency = value;
                    this.OnPropertyChanged("SendingFrequency");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property NotificationLastSentDate in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<DateTime> NotificationLastSentDate
        {
            get
            {
                return _NotificationLastSentDate;
            }
            set
            {
                if (this._NotificationLastSentDate != value)
                {
                    this._NotificationLastSentDate = value;
                    this.OnPropertyChanged("NotificationLastSentDate");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property SendEmailToAdmin in the schema.
        /// </summary>
        [DataMember()]
        public bool SendEmailToAdmin
        {
            get
            {
                return _SendEmailToAdmin;
            }
            set
            {
                if (this._SendEmailToAdmin != value)
                {
                    this._SendEmailToAdmin = value;
                    this.OnPropertyChanged("SendEmailToAdmin");
                }
            }
        }
        private Collection<AlertEmailAddress> _AlertEmailAddresses = new Collection<AlertEmailAddress>();
        /// <summary>
        /// There are no comments for Property AlertEmailAddresses in the schema.
        /// </summary>
        [DataMember()]
        public Collection<AlertEmailAddress> AlertEmailAddresses
        {
            get
            {
                return _AlertEmailAddresses;
            }
            set
            {
                if ((value != null))
                {
                    this._AlertEmailAddresses = value;
                }
            }
        }
        private Collection<AlertItem> _AlertItems = new Collection<AlertItem>();
        /// <summary>
        /// There are no comments for Property AlertItems in the schema.
        /// </summary>
        [DataMember()]
        public Collection<AlertItem> AlertItems
        {
            get
            {
                return _AlertItems;
            }
            set
            {
                if ((value != null))
                {
                    this._AlertItems = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for Property HostReservations in the schema.
        /// </summary>
        [DataMember()]
        public HostReservation HostReservations
        {
            get;
            set;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.HostStorageReservationPolicy in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("HostStorageReservationPolicyID")]
    [DataContract(IsReference=true)]
    [Serializable()]
    public class HostStorageReservationPolicy : INotifyPropertyChanged
    {
        public static readonly System.Guid PolicyDisabled = new System.Guid("a70b278b-d552-4b2b-b59f-3a2ed6670293");
        /// <summary>
        /// Create a new HostStorageReservationPolicy object.
        /// </summary>
        public HostStorageReservationPolicy()
        {}
        private System.Guid _HostStorageReservationPolicyID;
        private string _Name;
        private string _Description;
        
        /// <summary>
        /// There are no comments for Property HostStorageReservationPolicyID in the schema.
        /// </summary>
        [DataMember()]
        public System.Guid HostStorageReservationPolicyID
        {
            get
            {
                return _HostStorageReservationPolicyID;
            }
            set
            {
                if (this._HostStorageReservationPolicyID != value)
                {
                    this._HostStorageReservationPolicyID = value;
                    this.OnPropertyChanged("HostStorageReservationPolicyID");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private Collection<HostReservationToStorage> _HostReservationToStorages = new Collection<HostReservationToStorage>();
        /// <summary>
        /// There are no comments for Property HostReservationToStorages in the schema.
        /// </summary>
        [DataMember()]
        public Collection<HostReservationToStorage> HostReservationToStorages
        {
            get
            {
                return _HostReservationToStorages;
            }
            set
            {
                if ((value != null))
                {
                    this._HostReservationToStorages = value;
                }
            }
        }
        private Collection<HostToStorage> _HostToStorages = new Collection<HostToStorage>();
        /// <summary>
        /// There are no comments for Property HostToStorages in the schema.
        /// </summary>
        [DataMember()]
        public Collection<HostToStorage> HostToStorages
        {
            get
            {
                return _HostToStorages;
            }
            set
            {
                if ((value != null))
                {
                    this._HostToStorages = value;
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.ControlInstance in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [DataContract(IsReference=true)]
    [Serializable()]
    public class ControlInstance : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a new ControlInstance object.
        /// </summary>
        public ControlInstance()
        {}
        private int _Id;
        private int _ControlLayoutId;
        private string _OrderIndex;
        private int _PropertyDefinitionId;
        
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return _Id;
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
        /// <summary>
        /// There are no comments for Property ControlLayoutId in the schema.
        /// </summary>
        [DataMember()]
        public int ControlLayoutId
        {
            get
            {
                return _ControlLayoutId;
            }
            set
            {
                if (this._ControlLayoutId != value)
                {
                    this._ControlLayoutId = value;
                    this.OnPropertyChanged("ControlLayoutId");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property OrderIndex in the schema.
        /// </summary>
        [DataMember()]
        public string OrderIndex
        {
            get
            {
                return _OrderIndex;
            }
            set
            {
                if (this._OrderIndex != value)
                {
                    this._OrderIndex = value;
                    this.OnPropertyChanged("OrderIndex");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property PropertyDefinitionId in the schema.
        /// </summary>
        [DataMember()]
        public int PropertyDefinitionId
        {
            get
            {
                return _PropertyDefinitionId;
            }
            set
            {
                if (this._PropertyDefinitionId != value)
                {
                    this._PropertyDefinitionId = value;
                    this.OnPropertyChanged("PropertyDefinitionId");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property ControlLayout in the schema.
        /// </summary>
        [DataMember()]
        public ControlLayout ControlLayout
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for Property PropertyDefinition in the schema.
        /// </summary>
        [DataMember()]
        public PropertyDefinition PropertyDefinition
        {
            get;
            set;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
