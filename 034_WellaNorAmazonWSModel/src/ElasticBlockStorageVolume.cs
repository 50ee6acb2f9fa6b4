using System;
using System.ComponentModel;
using System.Data.Services.Common;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace WellaNor.AmazonWSModel
{
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    [Serializable()]
    [DataServiceKey("Id")]
    public class ElasticBlockStorageVolume : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        [DataMember()]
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
        
        [DataMember()]
        public string Size
        {
            get
            {
                return _Size;
            }
            set
            {
                if (_Size != value)
                {
                    _Size = value;
                    OnPropertyChanged("Size");
                }
            }
        }
        private string _Size;
        
        [DataMember()]
        public string Status
        {
            get
            {
                return _Status;
            }
            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    OnPropertyChanged("Status");
                }
            }
        }
        private string _Status;
        
        [DataMember()]
        public string AmazonEbsVolumeId
        {
            get
            {
                return _AmazonEbsVolumeId;
            }
            set
            {
                if (_AmazonEbsVolumeId != value)
                {
                    _AmazonEbsVolumeId = value;
                    OnPropertyChanged("AmazonEbsVolumeId");
                }
            }
        }
        private string _AmazonEbsVolumeId;
        
        [DataMember()]
        public Nullable<DateTime> CreateTime
        {
            get
            {
                return _CreateTime;
            }
            set
            {
                if (_CreateTime != value)
                {
                    _CreateTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }
        private Nullable<DateTime> _CreateTime;
        
        [DataMember()]
        public Nullable<DateTime> AttachTime
        {
            get
            {
                return _AttachTime;
            }
            set
            {
                if (_AttachTime != value)
                {
                    _AttachTime = value;
                    OnPropertyChanged("AttachTime");
                }
            }
        }
        private Nullable<DateTime> _AttachTime;
        
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private string _Name;
        
        [DataMember()]
        public string DeviceName
        {
            get
            {
                return _DeviceName;
            }
            set
            {
                if (_DeviceName != value)
                {
                    _DeviceName = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }
        private string _DeviceName;
        
        [DataMember()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        private string _Description;
        
        [DataMember()]
        public string ReclamationStatus
        {
            get
            {
                return _ReclamationStatus;
            }
            set
            {
                if (_ReclamationStatus != value)
                {
                    _ReclamationStatus = value;
                    OnPropertyChanged("ReclamationStatus");
                }
            }
        }
        private string _ReclamationStatus;
        
        [DataMember()]
        public string DcacOwner
        {
            get
            {
                return _DcacOwner;
            }
            set
            {
                if (_DcacOwner != value)
                {
                    _DcacOwner = value;
                    OnPropertyChanged("DcacOwner");
                }
            }
        }
        private string _DcacOwner;
        
        [DataMember()]
        public Boolean IsBeingCreated
        {
            get
            {
                return _IsBeingCreated;
            }
            set
            {
                if (_IsBeingCreated != value)
                {
                    _IsBeingCreated = value;
                    OnPropertyChanged("IsBeingCreated");
                }
            }
        }
        private Boolean _IsBeingCreated;
        
        [DataMember()]
        public Boolean IsBeingDeleted
        {
            get
            {
                return _IsBeingDeleted;
            }
            set
            {
                if (_IsBeingDeleted != value)
                {
                    _IsBeingDeleted = value;
                    OnPropertyChanged("IsBeingDeleted");
                }
            }
        }
        private Boolean _IsBeingDeleted;

        #endregion
        #region Navigation Properties
        
        [DataMember()]
        public WellaNor.AmazonWSModel.AvailabilityZone AvailabilityZone { get; set; }
        
        [DataMember()]
        public WellaNor.AmazonWSModel.Instance Instance { get; set; }
        #endregion
        #region ChangeTracking
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
