using System;
using System.ComponentModel;
using System.Data.Services.Common;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace WellaNor.AmazonWSModel
{
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    [Serializable()]
    [DataServiceKey("Id")]
    public class ElasticLoadBalancer : INotifyPropertyChanged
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
        public string CanonicalHostedZoneName
        {
            get
            {
                return _CanonicalHostedZoneName;
            }
            set
            {
                if (_CanonicalHostedZoneName != value)
                {
                    _CanonicalHostedZoneName = value;
                    OnPropertyChanged("CanonicalHostedZoneName");
                }
            }
        }
        private string _CanonicalHostedZoneName;
        
        [DataMember()]
        public string CanonicalHostedZoneNameID
        {
            get
            {
                return _CanonicalHostedZoneNameID;
            }
            set
            {
                if (_CanonicalHostedZoneNameID != value)
                {
                    _CanonicalHostedZoneNameID = value;
                    OnPropertyChanged("CanonicalHostedZoneNameID");
                }
            }
        }
        private string _CanonicalHostedZoneNameID;
        
        [DataMember()]
        public DateTime CreatedTime
        {
            get
            {
                return _CreatedTime;
            }
            set
            {
                if (_CreatedTime != value)
                {
                    _CreatedTime = value;
                    OnPropertyChanged("CreatedTime");
                }
            }
        }
        private DateTime _CreatedTime;
        
        [DataMember()]
        public string DNSName
        {
            get
            {
                return _DNSName;
            }
            set
            {
                if (_DNSName != value)
                {
                    _DNSName = value;
                    OnPropertyChanged("DNSName");
                }
            }
        }
        private string _DNSName;
        
        [DataMember()]
        public int HealthyThreshold
        {
            get
            {
                return _HealthyThreshold;
            }
            set
            {
                if (_HealthyThreshold != value)
                {
                    _HealthyThreshold = value;
                    OnPropertyChanged("HealthyThreshold");
                }
            }
        }
        private int _HealthyThreshold;
        
        [DataMember()]
        public int Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                if (_Interval != value)
                {
                    _Interval = value;
                    OnPropertyChanged("Interval");
                }
            }
        }
        private int _Interval;
        
        [DataMember()]
        public string Target
        {
            get
            {
                return _Target;
            }
            set
            {
                if (_Target != value)
                {
                    _Target = value;
                    OnPropertyChanged("Target");
                }
            }
        }
        private string _Target;
        
        [DataMember()]
        public int Timeout
        {
            get
            {
                return _Timeout;
            }
            set
            {
                if (_Timeout != value)
                {
                    _Timeout = value;
                    OnPropertyChanged("Timeout");
                }
            }
        }
        private int _Timeout;
        
        [DataMember()]
        public int UnhealthyThreshold
        {
            get
            {
                return _UnhealthyThreshold;
            }
            set
            {
                if (_UnhealthyThreshold != value)
                {
                    _UnhealthyThreshold = value;
                    OnPropertyChanged("UnhealthyThreshold");
                }
            }
        }
        private int _UnhealthyThreshold;
        
        [DataMember()]
        public short TotalManagedInstances
        {
            get
            {
                return _TotalManagedInstances;
            }
            set
            {
                if (_TotalManagedInstances != value)
                {
                    _TotalManagedInstances = value;
                    OnPropertyChanged("TotalManagedInstances");
                }
            }
        }
        private short _TotalManagedInstances;
        
        [DataMember()]
        public short TotalHealthyInstances
        {
            get
            {
                return _TotalHealthyInstances;
            }
            set
            {
                if (_TotalHealthyInstances != value)
                {
                    _TotalHealthyInstances = value;
                    OnPropertyChanged("TotalHealthyInstances");
                }
            }
        }
        private short _TotalHealthyInstances;

        #endregion
        #region Navigation Properties
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.Subnet> Subnets
        {
            get
            {
                return _Subnets;
            }
            set
            {
                if (value != null)
                {
                    _Subnets = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.Subnet> _Subnets = new Collection<Subnet>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.AvailabilityZone> AvailabilityZones
        {
            get
            {
                return _AvailabilityZones;
            }
            set
            {
                if (value != null)
                {
                    _AvailabilityZones = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.AvailabilityZone> _AvailabilityZones = new Collection<AvailabilityZone>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.Listener> Listeners
        {
            get
            {
                return _Listeners;
            }
            set
            {
                if (value != null)
                {
                    _Listeners = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.Listener> _Listeners = new Collection<Listener>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.ElasticLoadBalancerInstanceState> ElasticLoadBalancerInstanceStates
        {
            get
            {
                return _ElasticLoadBalancerInstanceStates;
            }
            set
            {
                if (value != null)
                {
                    _ElasticLoadBalancerInstanceStates = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.ElasticLoadBalancerInstanceState> _ElasticLoadBalancerInstanceStates = new Collection<ElasticLoadBalancerInstanceState>();
        
        [DataMember()]
        public WellaNor.AmazonWSModel.Region Region { get; set; }
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.AmazonHostReservation> AmazonHostReservations
        {
            get
            {
                return _AmazonHostReservations;
            }
            set
            {
                if (value != null)
                {
                    _AmazonHostReservations = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.AmazonHostReservation> _AmazonHostReservations = new Collection<AmazonHostReservation>();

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
