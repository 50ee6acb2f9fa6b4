namespace WellaNor.AmazonWSModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Client;
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    public class Subnet : INotifyPropertyChanged
    {
        
        private int _Id;
        
        private decimal _AvailableIpAddresses;
        
        private string _CidrBlock;
        
        private string _AmazonSubnetId;
        
        private string _SubnetState;
        
        private int _VpcId;
        
        private System.Collections.ObjectModel.Collection<ElasticLoadBalancer> _ElasticLoadBalancers = new System.Collections.ObjectModel.Collection<ElasticLoadBalancer>();
        
        private System.Collections.ObjectModel.Collection<AmazonHostReservation> _CloudReservations = new System.Collections.ObjectModel.Collection<AmazonHostReservation>();
        
        private System.Collections.ObjectModel.Collection<Instance> _Instances = new System.Collections.ObjectModel.Collection<Instance>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal AvailableIpAddresses
        {
            get
            {
                return this._AvailableIpAddresses;
            }
            set
            {
                if ((this._AvailableIpAddresses != value))
                {
                    this._AvailableIpAddresses = value;
                    this.OnPropertyChanged("AvailableIpAddresses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CidrBlock
        {
            get
            {
                return this._CidrBlock;
            }
            set
            {
                if ((this._CidrBlock != value))
                {
                    this._CidrBlock = value;
                    this.OnPropertyChanged("CidrBlock");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AmazonSubnetId
        {
            get
            {
                return this._AmazonSubnetId;
            }
            set
            {
                if ((this._AmazonSubnetId != value))
                {
                    this._AmazonSubnetId = value;
                    this.OnPropertyChanged("AmazonSubnetId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SubnetState
        {
            get
            {
                return this._SubnetState;
            }
            set
            {
                if ((this._SubnetState != value))
                {
                    this._SubnetState = value;
                    this.OnPropertyChanged("SubnetState");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int VpcId
        {
            get
            {
                return this._VpcId;
            }
            set
            {
                if ((this._VpcId != value))
                {
                    this._VpcId = value;
                    this.OnPropertyChanged("VpcId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AvailabilityZone AvailabilityZone
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualPrivateCloud VirtualPrivateCloud
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<ElasticLoadBalancer> ElasticLoadBalancers
        {
            get
            {
                return this._ElasticLoadBalancers;
            }
            set
            {
                if ((value != null))
                {
                    this._ElasticLoadBalancers = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<AmazonHostReservation> CloudReservations
        {
            get
            {
                return this._CloudReservations;
            }
            set
            {
                if ((value != null))
                {
                    this._CloudReservations = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<Instance> Instances
        {
            get
            {
                return this._Instances;
            }
            set
            {
                if ((value != null))
                {
                    this._Instances = value;
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    public class ElasticIpAddress : INotifyPropertyChanged
    {
        
        public const string StandardScope = "standard";
        
        public const string VpcScope = "vpc";
        
        public const string InUseStatus = "in-use";
        
        public const string AvailableStatus = "available";
        
        private int _Id;
        
        private string _Address;
        
        private string _Scope;
        
        private string _Status;
        
        private string _AmazonAssociationId;
        
        private string _AmazonAllocationId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Address
        {
            get
            {
                return this._Address;
            }
            set
            {
                if ((this._Address != value))
                {
                    this._Address = value;
                    this.OnPropertyChanged("Address");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Scope
        {
            get
            {
                return this._Scope;
            }
            set
            {
                if ((this._Scope != value))
                {
                    this._Scope = value;
                    this.OnPropertyChanged("Scope");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                if ((this._Status != value))
                {
                    this._Status = value;
                    this.OnPropertyChanged("Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AmazonAssociationId
        {
            get
            {
                return this._AmazonAssociationId;
            }
            set
            {
                if ((this._AmazonAssociationId != value))
                {
                    this._AmazonAssociationId = value;
                    this.OnPropertyChanged("AmazonAssociationId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AmazonAllocationId
        {
            get
            {
                return this._AmazonAllocationId;
            }
            set
            {
                if ((this._AmazonAllocationId != value))
                {
                    this._AmazonAllocationId = value;
                    this.OnPropertyChanged("AmazonAllocationId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Region Region
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Instance Instance
        {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Listener : INotifyPropertyChanged
    {
        
        private int _Id;
        
        private int _LoadBalancerPort;
        
        private string _LoadBalancerProtocol;
        
        private int _InstancePort;
        
        private string _InstanceProtocol;
        
        private string _SSLCertificate;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LoadBalancerPort
        {
            get
            {
                return this._LoadBalancerPort;
            }
            set
            {
                if ((this._LoadBalancerPort != value))
                {
                    this._LoadBalancerPort = value;
                    this.OnPropertyChanged("LoadBalancerPort");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LoadBalancerProtocol
        {
            get
            {
                return this._LoadBalancerProtocol;
            }
            set
            {
                if ((this._LoadBalancerProtocol != value))
                {
                    this._LoadBalancerProtocol = value;
                    this.OnPropertyChanged("LoadBalancerProtocol");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int InstancePort
        {
            get
            {
                return this._InstancePort;
            }
            set
            {
                if ((this._InstancePort != value))
                {
                    this._InstancePort = value;
                    this.OnPropertyChanged("InstancePort");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InstanceProtocol
        {
            get
            {
                return this._InstanceProtocol;
            }
            set
            {
                if ((this._InstanceProtocol != value))
                {
                    this._InstanceProtocol = value;
                    this.OnPropertyChanged("InstanceProtocol");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SSLCertificate
        {
            get
            {
                return this._SSLCertificate;
            }
            set
            {
                if ((this._SSLCertificate != value))
                {
                    this._SSLCertificate = value;
                    this.OnPropertyChanged("SSLCertificate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ElasticLoadBalancer ElasticLoadBalancer
        {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    public class AmazonHostReservation : INotifyPropertyChanged
    {
        
        private int _Id;
        
        private System.Guid _HostReservationId;
        
        private System.Nullable<short> _StorageQuota;
        
        private string _KeyPairSelection;
        
        private System.Collections.ObjectModel.Collection<SecurityGroup> _SecurityGroups = new System.Collections.ObjectModel.Collection<SecurityGroup>();
        
        private System.Collections.ObjectModel.Collection<Subnet> _Subnets = new System.Collections.ObjectModel.Collection<Subnet>();
        
        private System.Collections.ObjectModel.Collection<AvailabilityZone> _AvailabilityZones = new System.Collections.ObjectModel.Collection<AvailabilityZone>();
        
        private System.Collections.ObjectModel.Collection<ElasticLoadBalancer> _ElasticLoadBalancers = new System.Collections.ObjectModel.Collection<ElasticLoadBalancer>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid HostReservationId
        {
            get
            {
                return this._HostReservationId;
            }
            set
            {
                if ((this._HostReservationId != value))
                {
                    this._HostReservationId = value;
                    this.OnPropertyChanged("HostReservationId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<short> StorageQuota
        {
            get
            {
                return this._StorageQuota;
            }
            set
            {
                if ((this._StorageQuota.GetValueOrDefault() != value.GetValueOrDefault() | this._StorageQuota.HasValue != value.HasValue))
                {
                    this._StorageQuota = value;
                    this.OnPropertyChanged("StorageQuota");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string KeyPairSelection
        {
            get
            {
                return this._KeyPairSelection;
            }
            set
            {
                if ((this._KeyPairSelection != value))
                {
                    this._KeyPairSelection = value;
                    this.OnPropertyChanged("KeyPairSelection");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<SecurityGroup> SecurityGroups
        {
            get
            {
                return this._SecurityGroups;
            }
            set
            {
                if ((value != null))
                {
                    this._SecurityGroups = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<Subnet> Subnets
        {
            get
            {
                return this._Subnets;
            }
            set
            {
                if ((value != null))
                {
                    this._Subnets = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<AvailabilityZone> AvailabilityZones
        {
            get
            {
                return this._AvailabilityZones;
            }
            set
            {
                if ((value != null))
                {
                    this._AvailabilityZones = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public KeyPair KeyPair
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<ElasticLoadBalancer> ElasticLoadBalancers
        {
            get
            {
                return this._ElasticLoadBalancers;
            }
            set
            {
                if ((value != null))
                {
                    this._ElasticLoadBalancers = value;
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class AmazonVirtualMachineTemplate : INotifyPropertyChanged
    {
        
        private int _Id;
        
        private System.Guid _VirtualMachineTemplateId;
        
        private string _KeyPairSelection;
        
        private bool _EnableAdvandedCapabilities;
        
        private System.Collections.ObjectModel.Collection<InstanceType> _InstanceTypes = new System.Collections.ObjectModel.Collection<InstanceType>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid VirtualMachineTemplateId
        {
            get
            {
                return this._VirtualMachineTemplateId;
            }
            set
            {
                if ((this._VirtualMachineTemplateId != value))
                {
                    this._VirtualMachineTemplateId = value;
                    this.OnPropertyChanged("VirtualMachineTemplateId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string KeyPairSelection
        {
            get
            {
                return this._KeyPairSelection;
            }
            set
            {
                if ((this._KeyPairSelection != value))
                {
                    this._KeyPairSelection = value;
                    this.OnPropertyChanged("KeyPairSelection");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableAdvandedCapabilities
        {
            get
            {
                return this._EnableAdvandedCapabilities;
            }
            set
            {
                if ((this._EnableAdvandedCapabilities != value))
                {
                    this._EnableAdvandedCapabilities = value;
                    this.OnPropertyChanged("EnableAdvandedCapabilities");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<InstanceType> InstanceTypes
        {
            get
            {
                return this._InstanceTypes;
            }
            set
            {
                if ((value != null))
                {
                    this._InstanceTypes = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Image Image
        {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Instance : INotifyPropertyChanged
    {
        
        private int _Id;
        
        private string _AmazonInstanceId;
        
        private System.Guid _VirtualMachineId;
        
        private string _AdminPassword;
        
        private int _AmazonReconfigureProfileId;
        
        private string _PrivateDNSName;
        
        private string _PrivateIPAddress;
        
        private System.Collections.ObjectModel.Collection<ElasticLoadBalancerInstanceState> _ElasticLoadBalancerInstanceStates = new System.Collections.ObjectModel.Collection<ElasticLoadBalancerInstanceState>();
        
        private System.Collections.ObjectModel.Collection<ElasticBlockStorageVolume> _ElasticBlockStorageVolumes = new System.Collections.ObjectModel.Collection<ElasticBlockStorageVolume>();
        
        private System.Collections.ObjectModel.Collection<SecurityGroup> _SecurityGroups = new System.Collections.ObjectModel.Collection<SecurityGroup>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AmazonInstanceId
        {
            get
            {
                return this._AmazonInstanceId;
            }
            set
            {
                if ((this._AmazonInstanceId != value))
                {
                    this._AmazonInstanceId = value;
                    this.OnPropertyChanged("AmazonInstanceId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid VirtualMachineId
        {
            get
            {
                return this._VirtualMachineId;
            }
            set
            {
                if ((this._VirtualMachineId != value))
                {
                    this._VirtualMachineId = value;
                    this.OnPropertyChanged("VirtualMachineId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminPassword
        {
            get
            {
                return this._AdminPassword;
            }
            set
            {
                if ((this._AdminPassword != value))
                {
                    this._AdminPassword = value;
                    this.OnPropertyChanged("AdminPassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AmazonReconfigureProfileId
        {
            get
            {
                return this._AmazonReconfigureProfileId;
            }
            set
            {
                if ((this._AmazonReconfigureProfileId != value))
                {
                    this._AmazonReconfigureProfileId = value;
                    this.OnPropertyChanged("AmazonReconfigureProfileId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrivateDNSName
        {
            get
            {
                return this._PrivateDNSName;
            }
            set
            {
                if ((this._PrivateDNSName != value))
                {
                    this._PrivateDNSName = value;
                    this.OnPropertyChanged("PrivateDNSName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrivateIPAddress
        {
            get
            {
                return this._PrivateIPAddress;
            }
            set
            {
                if ((this._PrivateIPAddress != value))
                {
                    this._PrivateIPAddress = value;
                    this.OnPropertyChanged("PrivateIPAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<ElasticLoadBalancerInstanceState> ElasticLoadBalancerInstanceStates
        {
            get
            {
                return this._ElasticLoadBalancerInstanceStates;
            }
            set
            {
                if ((value != null))
                {
                    this._ElasticLoadBalancerInstanceStates = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Subnet Subnet
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ElasticIpAddress ElasticIpAddress
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<ElasticBlockStorageVolume> ElasticBlockStorageVolumes
        {
            get
            {
                return this._ElasticBlockStorageVolumes;
            }
            set
            {
                if ((value != null))
                {
                    this._ElasticBlockStorageVolumes = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AvailabilityZone AvailabilityZone
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public KeyPair KeyPair
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<SecurityGroup> SecurityGroups
        {
            get
            {
                return this._SecurityGroups;
            }
            set
            {
                if ((value != null))
                {
                    this._SecurityGroups = value;
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
