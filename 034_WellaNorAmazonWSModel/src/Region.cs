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
    public class Region : INotifyPropertyChanged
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
        public string ServiceUrl
        {
            get
            {
                return _ServiceUrl;
            }
            set
            {
                if (_ServiceUrl != value)
                {
                    _ServiceUrl = value;
                    OnPropertyChanged("ServiceUrl");
                }
            }
        }
        private string _ServiceUrl;
        
        [DataMember()]
        public System.Guid HostId
        {
            get
            {
                return _HostId;
            }
            set
            {
                if (_HostId != value)
                {
                    _HostId = value;
                    OnPropertyChanged("HostId");
                }
            }
        }
        private System.Guid _HostId;

        #endregion
        #region Navigation Properties
        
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
        public Collection<WellaNor.AmazonWSModel.KeyPair> KeyPairs
        {
            get
            {
                return _KeyPairs;
            }
            set
            {
                if (value != null)
                {
                    _KeyPairs = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.KeyPair> _KeyPairs = new Collection<KeyPair>();
        
        [DataMember()]
        public WellaNor.AmazonWSModel.AccessKey AccessKey { get; set; }
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.Image> Images
        {
            get
            {
                return _Images;
            }
            set
            {
                if (value != null)
                {
                    _Images = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.Image> _Images = new Collection<Image>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.SecurityGroup> SecurityGroups
        {
            get
            {
                return _SecurityGroups;
            }
            set
            {
                if (value != null)
                {
                    _SecurityGroups = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.SecurityGroup> _SecurityGroups = new Collection<SecurityGroup>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.ElasticIpAddress> ElasticIpAddresses
        {
            get
            {
                return _ElasticIpAddresses;
            }
            set
            {
                if (value != null)
                {
                    _ElasticIpAddresses = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.ElasticIpAddress> _ElasticIpAddresses = new Collection<ElasticIpAddress>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.VirtualPrivateCloud> VirtualPrivateClouds
        {
            get
            {
                return _VirtualPrivateClouds;
            }
            set
            {
                if (value != null)
                {
                    _VirtualPrivateClouds = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.VirtualPrivateCloud> _VirtualPrivateClouds = new Collection<VirtualPrivateCloud>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.ElasticLoadBalancer> ElasticLoadBalancers
        {
            get
            {
                return _ElasticLoadBalancers;
            }
            set
            {
                if (value != null)
                {
                    _ElasticLoadBalancers = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.ElasticLoadBalancer> _ElasticLoadBalancers = new Collection<ElasticLoadBalancer>();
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
