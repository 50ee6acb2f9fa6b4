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
    public class ReconfigureRequestNetwork : INotifyPropertyChanged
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
        public Collection<ReconfigureRequestNetworkProperty> ReconfigureRequestNetworkProperties
        {
            get
            {
                return _ReconfigureRequestNetworkProperties;
            }
            set
            {
                if (value != null)
                {
                    _ReconfigureRequestNetworkProperties = value;
                }
            }
        }
        private Collection<ReconfigureRequestNetworkProperty> _ReconfigureRequestNetworkProperties = new Collection<ReconfigureRequestNetworkProperty>();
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
        public string OriginalNetworkName
        {
            get
            {
                return _OriginalNetworkName;
            }
            set
            {
                if (_OriginalNetworkName != value)
                {
                    _OriginalNetworkName = value;
                    OnPropertyChanged("OriginalNetworkName");
                }
            }
        }
        private string _OriginalNetworkName;

        [DataMember]
        public string OriginalNetworkUniqueId
        {
            get
            {
                return _OriginalNetworkUniqueId;
            }
            set
            {
                if (_OriginalNetworkUniqueId != value)
                {
                    _OriginalNetworkUniqueId = value;
                    OnPropertyChanged("OriginalNetworkUniqueId");
                }
            }
        }
        private string _OriginalNetworkUniqueId;

        [DataMember]
        public string RequestedNetworkName
        {
            get
            {
                return _RequestedNetworkName;
            }
            set
            {
                if (_RequestedNetworkName != value)
                {
                    _RequestedNetworkName = value;
                    OnPropertyChanged("RequestedNetworkName");
                }
            }
        }
        private string _RequestedNetworkName;

        [DataMember]
        public string StaticIPv4Address
        {
            get
            {
                return _StaticIPv4Address;
            }
            set
            {
                if (_StaticIPv4Address != value)
                {
                    _StaticIPv4Address = value;
                    OnPropertyChanged("StaticIPv4Address");
                }
            }
        }
        private string _StaticIPv4Address;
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
    public class ReconfigureRequestNetworkProperty : INotifyPropertyChanged
    {
        #region Navigation Properties
        [DataMember]
        public ReconfigureRequestNetwork ReconfigureRequestNetwork
        {
            get
            {
                return _ReconfigureRequestNetwork;
            }
            set
            {
                _ReconfigureRequestNetwork = value;
            }
        }
        private ReconfigureRequestNetwork _ReconfigureRequestNetwork;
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
