using System;
namespace WellaNor.ManagementModel
{
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    /// <summary>
    /// There are no comments for VirtualMachineHistory in the schema.
    /// </summary>
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0"), DataServiceKey("VirtualMachineID"), Serializable(), DataContract(IsReference=true)]
    public class VirtualMachineHistory : INotifyPropertyChanged
    {
        #region Properties
        private System.Guid _VirtualMachineID;
        [DataMember()]
        public System.Guid VirtualMachineID
        {
            get
            {
                return _VirtualMachineID;
            }
            set
            {
                if ((_VirtualMachineID != value))
                {
                    _VirtualMachineID = value;
                    OnPropertyChanged("VirtualMachineID");
                }
            }
        }

        private System.Nullable<System.Guid> _HostID;
        [DataMember()]
        public System.Nullable<System.Guid> HostID
        {
            get
            {
                return _HostID;
            }
            set
            {
                if ((_HostID != value))
                {
                    _HostID = value;
                    OnPropertyChanged("HostID");
                }
            }
        }

        private System.Nullable<System.Guid> _VirtualMachineTemplateID;
        [DataMember()]
        public System.Nullable<System.Guid> VirtualMachineTemplateID
        {
            get
            {
                return _VirtualMachineTemplateID;
            }
            set
            {
                if ((_VirtualMachineTemplateID != value))
                {
                    _VirtualMachineTemplateID = value;
                    OnPropertyChanged("VirtualMachineTemplateID");
                }
            }
        }

        private System.Nullable<System.Guid> _HostReservationID;
        [DataMember()]
        public System.Nullable<System.Guid> HostReservationID
        {
            get
            {
                return _HostReservationID;
            }
            set
            {
                if ((_HostReservationID != value))
                {
                    _HostReservationID = value;
                    OnPropertyChanged("HostReservationID");
                }
            }
        }

        private System.Nullable<System.Guid> _ResourcePoolID;
        [DataMember()]
        public System.Nullable<System.Guid> ResourcePoolID
        {
            get
            {
                return _ResourcePoolID;
            }
            set
            {
                if ((_ResourcePoolID != value))
                {
                    _ResourcePoolID = value;
                    OnPropertyChanged("ResourcePoolID");
                }
            }
        }

        private string _VirtualMachineName;
        [DataMember()]
        public string VirtualMachineName
        {
            get
            {
                return _VirtualMachineName;
            }
            set
            {
                if ((_VirtualMachineName != value))
                {
                    _VirtualMachineName = value;
                    OnPropertyChanged("VirtualMachineName");
                }
            }
        }

        private System.Nullable<System.DateTime> _Expires;
        [DataMember()]
        public System.Nullable<System.DateTime> Expires
        {
            get
            {
                return _Expires;
            }
            set
            {
                if ((_Expires != value))
                {
                    _Expires = value;
                    OnPropertyChanged("Expires");
                }
            }
        }

        private int _ExpireDays;
        [DataMember()]
        public int ExpireDays
        {
            get
            {
                return _ExpireDays;
            }
            set
            {
                if ((_ExpireDays != value))
                {
                    _ExpireDays = value;
                    OnPropertyChanged("ExpireDays");
                }
            }
        }

        private string _InitiatorType;
        [DataMember()]
        public string InitiatorType
        {
            get
            {
                return _InitiatorType;
            }
            set
            {
                if ((_InitiatorType != value))
                {
                    _InitiatorType = value;
                    OnPropertyChanged("InitiatorType");
                }
            }
        }

        private string _Notes;
        [DataMember()]
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                if ((_Notes != value))
                {
                    _Notes = value;
                    OnPropertyChanged("Notes");
                }
            }
        }

        private string _GuestOS;
        [DataMember()]
        public string GuestOS
        {
            get
            {
                return _GuestOS;
            }
            set
            {
                if ((_GuestOS != value))
                {
                    _GuestOS = value;
                    OnPropertyChanged("GuestOS");
                }
            }
        }

        private string _VMUniqueID;
        [DataMember()]
        public string VMUniqueID
        {
            get
            {
                return _VMUniqueID;
            }
            set
            {
                if ((_VMUniqueID != value))
                {
                    _VMUniqueID = value;
                    OnPropertyChanged("VMUniqueID");
                }
            }
        }

        private string _PlatformDetails;
        [DataMember()]
        public string PlatformDetails
        {
            get
            {
                return _PlatformDetails;
            }
            set
            {
                if ((_PlatformDetails != value))
                {
                    _PlatformDetails = value;
                    OnPropertyChanged("PlatformDetails");
                }
            }
        }

        private System.Nullable<System.DateTime> _VMCreationDate;
        [DataMember()]
        public System.Nullable<System.DateTime> VMCreationDate
        {
            get
            {
                return _VMCreationDate;
            }
            set
            {
                if ((_VMCreationDate != value))
                {
                    _VMCreationDate = value;
                    OnPropertyChanged("VMCreationDate");
                }
            }
        }

        private System.Nullable<System.DateTime> _VMDeleteDate;
        [DataMember()]
        public System.Nullable<System.DateTime> VMDeleteDate
        {
            get
            {
                return _VMDeleteDate;
            }
            set
            {
                if ((_VMDeleteDate != value))
                {
                    _VMDeleteDate = value;
                    OnPropertyChanged("VMDeleteDate");
                }
            }
        }

        private System.Nullable<System.DateTime> _LastLoggedDate;
        [DataMember()]
        public System.Nullable<System.DateTime> LastLoggedDate
        {
            get
            {
                return _LastLoggedDate;
            }
            set
            {
                if ((_LastLoggedDate != value))
                {
                    _LastLoggedDate = value;
                    OnPropertyChanged("LastLoggedDate");
                }
            }
        }

        private string _LastLoggedUser;
        [DataMember()]
        public string LastLoggedUser
        {
            get
            {
                return _LastLoggedUser;
            }
            set
            {
                if ((_LastLoggedUser != value))
                {
                    _LastLoggedUser = value;
                    OnPropertyChanged("LastLoggedUser");
                }
            }
        }

        private System.Nullable<System.DateTime> _LastPowerOffDate;
        [DataMember()]
        public System.Nullable<System.DateTime> LastPowerOffDate
        {
            get
            {
                return _LastPowerOffDate;
            }
            set
            {
                if ((_LastPowerOffDate != value))
                {
                    _LastPowerOffDate = value;
                    OnPropertyChanged("LastPowerOffDate");
                }
            }
        }

        private System.Nullable<System.DateTime> _LastPowerOnDate;
        [DataMember()]
        public System.Nullable<System.DateTime> LastPowerOnDate
        {
            get
            {
                return _LastPowerOnDate;
            }
            set
            {
                if ((_LastPowerOnDate != value))
                {
                    _LastPowerOnDate = value;
                    OnPropertyChanged("LastPowerOnDate");
                }
            }
        }

        private bool _OwnerExists;
        [DataMember()]
        public bool OwnerExists
        {
            get
            {
                return _OwnerExists;
            }
            set
            {
                if ((_OwnerExists != value))
                {
                    _OwnerExists = value;
                    OnPropertyChanged("OwnerExists");
                }
            }
        }

        private System.Nullable<int> _UsageIndex;
        [DataMember()]
        public System.Nullable<int> UsageIndex
        {
            get
            {
                return _UsageIndex;
            }
            set
            {
                if ((_UsageIndex != value))
                {
                    _UsageIndex = value;
                    OnPropertyChanged("UsageIndex");
                }
            }
        }

        private string _UsageIndexIgnoreBy;
        [DataMember()]
        public string UsageIndexIgnoreBy
        {
            get
            {
                return _UsageIndexIgnoreBy;
            }
            set
            {
                if ((_UsageIndexIgnoreBy != value))
                {
                    _UsageIndexIgnoreBy = value;
                    OnPropertyChanged("UsageIndexIgnoreBy");
                }
            }
        }

        private bool _IsDeleted;
        [DataMember()]
        public bool IsDeleted
        {
            get
            {
                return _IsDeleted;
            }
            set
            {
                if ((_IsDeleted != value))
                {
                    _IsDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        private bool _IsMissing;
        [DataMember()]
        public bool IsMissing
        {
            get
            {
                return _IsMissing;
            }
            set
            {
                if ((_IsMissing != value))
                {
                    _IsMissing = value;
                    OnPropertyChanged("IsMissing");
                }
            }
        }

        private bool _IsRogue;
        [DataMember()]
        public bool IsRogue
        {
            get
            {
                return _IsRogue;
            }
            set
            {
                if ((_IsRogue != value))
                {
                    _IsRogue = value;
                    OnPropertyChanged("IsRogue");
                }
            }
        }

        private bool _IsRunning;
        [DataMember()]
        public bool IsRunning
        {
            get
            {
                return _IsRunning;
            }
            set
            {
                if ((_IsRunning != value))
                {
                    _IsRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        private System.Nullable<System.DateTime> _RecCreationTime;
        [DataMember()]
        public System.Nullable<System.DateTime> RecCreationTime
        {
            get
            {
                return _RecCreationTime;
            }
            set
            {
                if ((_RecCreationTime != value))
                {
                    _RecCreationTime = value;
                    OnPropertyChanged("RecCreationTime");
                }
            }
        }

        private System.Nullable<System.DateTime> _RecDeleteTime;
        [DataMember()]
        public System.Nullable<System.DateTime> RecDeleteTime
        {
            get
            {
                return _RecDeleteTime;
            }
            set
            {
                if ((_RecDeleteTime != value))
                {
                    _RecDeleteTime = value;
                    OnPropertyChanged("RecDeleteTime");
                }
            }
        }

        private System.Nullable<System.DateTime> _RecUpdateTime;
        [DataMember()]
        public System.Nullable<System.DateTime> RecUpdateTime
        {
            get
            {
                return _RecUpdateTime;
            }
            set
            {
                if ((_RecUpdateTime != value))
                {
                    _RecUpdateTime = value;
                    OnPropertyChanged("RecUpdateTime");
                }
            }
        }

        private System.Nullable<long> _Flags;
        [DataMember()]
        public System.Nullable<long> Flags
        {
            get
            {
                return _Flags;
            }
            set
            {
                if ((_Flags != value))
                {
                    _Flags = value;
                    OnPropertyChanged("Flags");
                }
            }
        }

        private string _Text1;
        [DataMember()]
        public string Text1
        {
            get
            {
                return _Text1;
            }
            set
            {
                if ((_Text1 != value))
                {
                    _Text1 = value;
                    OnPropertyChanged("Text1");
                }
            }
        }

        private string _Text2;
        [DataMember()]
        public string Text2
        {
            get
            {
                return _Text2;
            }
            set
            {
                if ((_Text2 != value))
                {
                    _Text2 = value;
                    OnPropertyChanged("Text2");
                }
            }
        }

        private System.Nullable<int> _VMCPUs;
        [DataMember()]
        public System.Nullable<int> VMCPUs
        {
            get
            {
                return _VMCPUs;
            }
            set
            {
                if ((_VMCPUs != value))
                {
                    _VMCPUs = value;
                    OnPropertyChanged("VMCPUs");
                }
            }
        }

        private System.Nullable<long> _VMTotalMemoryMB;
        [DataMember()]
        public System.Nullable<long> VMTotalMemoryMB
        {
            get
            {
                return _VMTotalMemoryMB;
            }
            set
            {
                if ((_VMTotalMemoryMB != value))
                {
                    _VMTotalMemoryMB = value;
                    OnPropertyChanged("VMTotalMemoryMB");
                }
            }
        }

        private System.Nullable<long> _VMTotalStorageGB;
        [DataMember()]
        public System.Nullable<long> VMTotalStorageGB
        {
            get
            {
                return _VMTotalStorageGB;
            }
            set
            {
                if ((_VMTotalStorageGB != value))
                {
                    _VMTotalStorageGB = value;
                    OnPropertyChanged("VMTotalStorageGB");
                }
            }
        }

        private System.Nullable<int> _Owner;
        [DataMember()]
        public System.Nullable<int> Owner
        {
            get
            {
                return _Owner;
            }
            set
            {
                if ((_Owner != value))
                {
                    _Owner = value;
                    OnPropertyChanged("Owner");
                }
            }
        }

        private System.Nullable<int> _Approver;
        [DataMember()]
        public System.Nullable<int> Approver
        {
            get
            {
                return _Approver;
            }
            set
            {
                if ((_Approver != value))
                {
                    _Approver = value;
                    OnPropertyChanged("Approver");
                }
            }
        }

        private string _GuestOSFamily;
        [DataMember()]
        public string GuestOSFamily
        {
            get
            {
                return _GuestOSFamily;
            }
            set
            {
                if ((_GuestOSFamily != value))
                {
                    _GuestOSFamily = value;
                    OnPropertyChanged("GuestOSFamily");
                }
            }
        }

        private string _VirtualMachineState;
        [DataMember()]
        public string VirtualMachineState
        {
            get
            {
                return _VirtualMachineState;
            }
            set
            {
                if ((_VirtualMachineState != value))
                {
                    _VirtualMachineState = value;
                    OnPropertyChanged("VirtualMachineState");
                }
            }
        }

        private string _CurrentTask;
        [DataMember()]
        public string CurrentTask
        {
            get
            {
                return _CurrentTask;
            }
            set
            {
                if ((_CurrentTask != value))
                {
                    _CurrentTask = value;
                    OnPropertyChanged("CurrentTask");
                }
            }
        }

        private System.Nullable<System.Guid> _HostStorageReservationID;
        [DataMember()]
        public System.Nullable<System.Guid> HostStorageReservationID
        {
            get
            {
                return _HostStorageReservationID;
            }
            set
            {
                if ((_HostStorageReservationID != value))
                {
                    _HostStorageReservationID = value;
                    OnPropertyChanged("HostStorageReservationID");
                }
            }
        }

        private bool _IsTemplate;
        [DataMember()]
        public bool IsTemplate
        {
            get
            {
                return _IsTemplate;
            }
            set
            {
                if ((_IsTemplate != value))
                {
                    _IsTemplate = value;
                    OnPropertyChanged("IsTemplate");
                }
            }
        }

        private string _VMDNSName;
        [DataMember()]
        public string VMDNSName
        {
            get
            {
                return _VMDNSName;
            }
            set
            {
                if ((_VMDNSName != value))
                {
                    _VMDNSName = value;
                    OnPropertyChanged("VMDNSName");
                }
            }
        }

        private System.Nullable<decimal> _VMUsedStorageGB;
        [DataMember()]
        public System.Nullable<decimal> VMUsedStorageGB
        {
            get
            {
                return _VMUsedStorageGB;
            }
            set
            {
                if ((_VMUsedStorageGB != value))
                {
                    _VMUsedStorageGB = value;
                    OnPropertyChanged("VMUsedStorageGB");
                }
            }
        }

        private string _FileLevelCloneImageName;
        [DataMember()]
        public string FileLevelCloneImageName
        {
            get
            {
                return _FileLevelCloneImageName;
            }
            set
            {
                if ((_FileLevelCloneImageName != value))
                {
                    _FileLevelCloneImageName = value;
                    OnPropertyChanged("FileLevelCloneImageName");
                }
            }
        }

        private System.Nullable<decimal> _VMInitialUsedSpace;
        [DataMember()]
        public System.Nullable<decimal> VMInitialUsedSpace
        {
            get
            {
                return _VMInitialUsedSpace;
            }
            set
            {
                if ((_VMInitialUsedSpace != value))
                {
                    _VMInitialUsedSpace = value;
                    OnPropertyChanged("VMInitialUsedSpace");
                }
            }
        }

        private System.Nullable<decimal> _VMEstimatedUsedSpace;
        [DataMember()]
        public System.Nullable<decimal> VMEstimatedUsedSpace
        {
            get
            {
                return _VMEstimatedUsedSpace;
            }
            set
            {
                if ((_VMEstimatedUsedSpace != value))
                {
                    _VMEstimatedUsedSpace = value;
                    OnPropertyChanged("VMEstimatedUsedSpace");
                }
            }
        }

        private System.Nullable<System.Guid> _PhysicalMachineID;
        [DataMember()]
        public System.Nullable<System.Guid> PhysicalMachineID
        {
            get
            {
                return _PhysicalMachineID;
            }
            set
            {
                if ((_PhysicalMachineID != value))
                {
                    _PhysicalMachineID = value;
                    OnPropertyChanged("PhysicalMachineID");
                }
            }
        }

        private string _StoragePath;
        [DataMember()]
        public string StoragePath
        {
            get
            {
                return _StoragePath;
            }
            set
            {
                if ((_StoragePath != value))
                {
                    _StoragePath = value;
                    OnPropertyChanged("StoragePath");
                }
            }
        }

        private bool _ConnectToVdi;
        [DataMember()]
        public bool ConnectToVdi
        {
            get
            {
                return _ConnectToVdi;
            }
            set
            {
                if ((_ConnectToVdi != value))
                {
                    _ConnectToVdi = value;
                    OnPropertyChanged("ConnectToVdi");
                }
            }
        }

        private byte _BlueprintType;
        [DataMember()]
        public byte BlueprintType
        {
            get
            {
                return _BlueprintType;
            }
            set
            {
                if ((_BlueprintType != value))
                {
                    _BlueprintType = value;
                    OnPropertyChanged("BlueprintType");
                }
            }
        }

        private byte _MachineType;
        [DataMember()]
        public byte MachineType
        {
            get
            {
                return _MachineType;
            }
            set
            {
                if ((_MachineType != value))
                {
                    _MachineType = value;
                    OnPropertyChanged("MachineType");
                }
            }
        }

        private bool _IsManaged;
        [DataMember()]
        public bool IsManaged
        {
            get
            {
                return _IsManaged;
            }
            set
            {
                if ((_IsManaged != value))
                {
                    _IsManaged = value;
                    OnPropertyChanged("IsManaged");
                }
            }
        }

        private bool _IsComponent;
        [DataMember()]
        public bool IsComponent
        {
            get
            {
                return _IsComponent;
            }
            set
            {
                if ((_IsComponent != value))
                {
                    _IsComponent = value;
                    OnPropertyChanged("IsComponent");
                }
            }
        }

        private System.Nullable<System.Guid> _ParentMachineID;
        [DataMember()]
        public System.Nullable<System.Guid> ParentMachineID
        {
            get
            {
                return _ParentMachineID;
            }
            set
            {
                if ((_ParentMachineID != value))
                {
                    _ParentMachineID = value;
                    OnPropertyChanged("ParentMachineID");
                }
            }
        }

        private System.Collections.ObjectModel.Collection<VirtualMachineHistoryProperty> _VirtualMachineHistoryProperties = new System.Collections.ObjectModel.Collection<VirtualMachineHistoryProperty>();
        [DataMember()]
        public System.Collections.ObjectModel.Collection<VirtualMachineHistoryProperty> VirtualMachineHistoryProperties
        {
            get
            {
                return _VirtualMachineHistoryProperties;
            }
            set
            {
                if ((value != null))
                {
                    _VirtualMachineHistoryProperties = value;
                }
            }
        }

        #endregion
        // Property changed

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if ((handler != null))
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for HostNicToReservation in the schema.
    /// </summary>
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0"), DataServiceKey(new string[] {
            "HostReservationID",
            "HostNicID"}), global::System.SerializableAttribute(), DataContract(IsReference=true)]
    public class HostNicToReservation : global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties
        private System.Guid _HostReservationID;
        [DataMember()]
        public System.Guid HostReservationID
        {
            get
            {
                return _HostReservationID;
            }
            set
            {
                if ((_HostReservationID != value))
                {
                    _HostReservationID = value;
                    OnPropertyChanged("HostReservationID");
                }
            }
        }

        private System.Guid _HostNicID;
        [DataMember()]
        public System.Guid HostNicID
        {
            get
            {
                return _HostNicID;
            }
            set
            {
                if ((_HostNicID != value))
                {
                    _HostNicID = value;
                    OnPropertyChanged("HostNicID");
                }
            }
        }

        [DataMember()]
        public HostNic HostNic
        {
            get;
            set;
        }

        [DataMember()]
        public HostReservation HostReservation
        {
            get;
            set;
        }

        [DataMember()]
        public StaticIPv4NetworkProfile StaticIPv4NetworkProfile
        {
            get;
            set;
        }
        #endregion
        // Property changed

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if ((handler != null))
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
