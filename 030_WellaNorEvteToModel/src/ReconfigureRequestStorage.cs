using System;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Data.Services.Common;

namespace WellaNor.EvteToModel
{
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    public class ReconfigureRequestStorage : INotifyPropertyChanged
    {
        #region Navigation Properties
        [DataMember]
        public ReconfigureRequest ReconfigureRequest
        {
            get
            {
                return _ReconfigureRequest;
            }
            set
            {
                _ReconfigureRequest = value;
            }
        }
        private ReconfigureRequest _ReconfigureRequest;

        [DataMember]
        public Collection<ReconfigureRequestStorageProperty> ReconfigureRequestStorageProperties
        {
            get
            {
                return _ReconfigureRequestStorageProperties;
            }
            set
            {
                if (value != null)
                {
                    _ReconfigureRequestStorageProperties = value;
                }
            }
        }
        private Collection<ReconfigureRequestStorageProperty> _ReconfigureRequestStorageProperties = new Collection<ReconfigureRequestStorageProperty>();
        #endregion

        #region Primitive Properties
        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        private int _Id;

        [DataMember]
        public int Operation
        {
            get
            {
                return _Operation;
            }
            set
            {
                if (_Operation != value)
                {
                    _Operation = value;
                    OnPropertyChanged("Operation");
                }
            }
        }
        private int _Operation;

        [DataMember]
        public string DeviceID
        {
            get
            {
                return _DeviceID;
            }
            set
            {
                if (_DeviceID != value)
                {
                    _DeviceID = value;
                    OnPropertyChanged("DeviceID");
                }
            }
        }
        private string _DeviceID;

        [DataMember]
        public string DiskName
        {
            get
            {
                return _DiskName;
            }
            set
            {
                if (_DiskName != value)
                {
                    _DiskName = value;
                    OnPropertyChanged("DiskName");
                }
            }
        }
        private string _DiskName;

        [DataMember]
        public string ExternalDiskId
        {
            get
            {
                return _ExternalDiskId;
            }
            set
            {
                if (_ExternalDiskId != value)
                {
                    _ExternalDiskId = value;
                    OnPropertyChanged("ExternalDiskId");
                }
            }
        }
        private string _ExternalDiskId;

        [DataMember]
        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                if (_Label != value)
                {
                    _Label = value;
                    OnPropertyChanged("Label");
                }
            }
        }
        private string _Label;

        [DataMember]
        public string DriveLetter
        {
            get
            {
                return _DriveLetter;
            }
            set
            {
                if (_DriveLetter != value)
                {
                    _DriveLetter = value;
                    OnPropertyChanged("DriveLetter");
                }
            }
        }
        private string _DriveLetter;

        [DataMember]
        public int OriginalDiskSize
        {
            get
            {
                return _OriginalDiskSize;
            }
            set
            {
                if (_OriginalDiskSize != value)
                {
                    _OriginalDiskSize = value;
                    OnPropertyChanged("OriginalDiskSize");
                }
            }
        }
        private int _OriginalDiskSize;

        [DataMember]
        public int RequestedDiskSize
        {
            get
            {
                return _RequestedDiskSize;
            }
            set
            {
                if (_RequestedDiskSize != value)
                {
                    _RequestedDiskSize = value;
                    OnPropertyChanged("RequestedDiskSize");
                }
            }
        }
        private int _RequestedDiskSize;

        [DataMember]
        public string StorageName
        {
            get
            {
                return _StorageName;
            }
            set
            {
                if (_StorageName != value)
                {
                    _StorageName = value;
                    OnPropertyChanged("StorageName");
                }
            }
        }
        private string _StorageName;

        [DataMember]
        public string StorageAllocationPolicyName
        {
            get
            {
                return _StorageAllocationPolicyName;
            }
            set
            {
                if (_StorageAllocationPolicyName != value)
                {
                    _StorageAllocationPolicyName = value;
                    OnPropertyChanged("StorageAllocationPolicyName");
                }
            }
        }
        private string _StorageAllocationPolicyName;
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    public class ReconfigureRequestStorageProperty : INotifyPropertyChanged
    {
        #region Navigation Properties
        [DataMember]
        public ReconfigureRequestStorage ReconfigureRequestStorage
        {
            get
            {
                return _ReconfigureRequestStorage;
            }
            set
            {
                _ReconfigureRequestStorage = value;
            }
        }
        private ReconfigureRequestStorage _ReconfigureRequestStorage;
        #endregion

        #region Primitive Properties
        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        private int _Id;

        [DataMember]
        public string PropertyName
        {
            get
            {
                return _PropertyName;
            }
            set
            {
                if (_PropertyName != value)
                {
                    _PropertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        private string _PropertyName;

        [DataMember]
        public string PropertyValue
        {
            get
            {
                return _PropertyValue;
            }
            set
            {
                if (_PropertyValue != value)
                {
                    _PropertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
        private string _PropertyValue;

        [DataMember]
        public bool IsEncrypted
        {
            get
            {
                return _IsEncrypted;
            }
            set
            {
                if (_IsEncrypted != value)
                {
                    _IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }
        private bool _IsEncrypted;

        [DataMember]
        public bool IsHidden
        {
            get
            {
                return _IsHidden;
            }
            set
            {
                if (_IsHidden != value)
                {
                    _IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        private bool _IsHidden;

        [DataMember]
        public bool IsRuntime
        {
            get
            {
                return _IsRuntime;
            }
            set
            {
                if (_IsRuntime != value)
                {
                    _IsRuntime = value;
                    OnPropertyChanged("IsRuntime");
                }
            }
        }
        private bool _IsRuntime;
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
