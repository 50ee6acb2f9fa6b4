namespace WellaNor.AmazonWSModel {
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;
    using System.Data.Services.Common;
    using System.ComponentModel;
    
    
    /// <summary>
    /// An Image represents an Amazon System Image
    /// </summary>
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class Image : INotifyPropertyChanged {
        
        private int _Id;
        
        private string _AmazonImageId;
        
        private string _Location;
        
        private string _ImageState;
        
        private string _AmazonOwnerId;
        
        private bool _IsPublic;
        
        private string _ImageType;
        
        private string _AmazonKernelId;
        
        private string _AmazonRamdiskId;
        
        private string _OwnerAlias;
        
        private string _Name;
        
        private string _Description;
        
        private string _RootDeviceType;
        
        private string _RootDeviceName;
        
        private string _PlatformName;
        
        private string _ArchitectureName;
        
        private string _RegionName;
        
        private Collection<Region> _Regions = new Collection<Region>();

        private Collection<AmazonVirtualMachineTemplate> _CloudBlueprints = new Collection<AmazonVirtualMachineTemplate>();

        [DataMember()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [DataMember()]
        public string AmazonImageId {
            get {
                return this._AmazonImageId;
            }
            set {
                if ((this._AmazonImageId != value)) {
                    this._AmazonImageId = value;
                    this.OnPropertyChanged("AmazonImageId");
                }
            }
        }
        
        [DataMember()]
        public string Location {
            get {
                return this._Location;
            }
            set {
                if ((this._Location != value)) {
                    this._Location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }
        
        [DataMember()]
        public string ImageState {
            get {
                return this._ImageState;
            }
            set {
                if ((this._ImageState != value)) {
                    this._ImageState = value;
                    this.OnPropertyChanged("ImageState");
                }
            }
        }
        
        [DataMember()]
        public string AmazonOwnerId {
            get {
                return this._AmazonOwnerId;
            }
            set {
                if ((this._AmazonOwnerId != value)) {
                    this._AmazonOwnerId = value;
                    this.OnPropertyChanged("AmazonOwnerId");
                }
            }
        }
        
        [DataMember()]
        public bool IsPublic {
            get {
                return this._IsPublic;
            }
            set {
                if ((this._IsPublic != value)) {
                    this._IsPublic = value;
                    this.OnPropertyChanged("IsPublic");
                }
            }
        }
        
        [DataMember()]
        public string ImageType {
            get {
                return this._ImageType;
            }
            set {
                if ((this._ImageType != value)) {
                    this._ImageType = value;
                    this.OnPropertyChanged("ImageType");
                }
            }
        }
        
        [DataMember()]
        public string AmazonKernelId {
            get {
                return this._AmazonKernelId;
            }
            set {
                if ((this._AmazonKernelId != value)) {
                    this._AmazonKernelId = value;
                    this.OnPropertyChanged("AmazonKernelId");
                }
            }
        }
        
        [DataMember()]
        public string AmazonRamdiskId {
            get {
                return this._AmazonRamdiskId;
            }
            set {
                if ((this._AmazonRamdiskId != value)) {
                    this._AmazonRamdiskId = value;
                    this.OnPropertyChanged("AmazonRamdiskId");
                }
            }
        }
        
        [DataMember()]
        public string OwnerAlias {
            get {
                return this._OwnerAlias;
            }
            set {
                if ((this._OwnerAlias != value)) {
                    this._OwnerAlias = value;
                    this.OnPropertyChanged("OwnerAlias");
                }
            }
        }
        
        [DataMember()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [DataMember()]
        public string Description {
            get {
                return this._Description;
            }
            set {
                if ((this._Description != value)) {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        
        [DataMember()]
        public string RootDeviceType {
            get {
                return this._RootDeviceType;
            }
            set {
                if ((this._RootDeviceType != value)) {
                    this._RootDeviceType = value;
                    this.OnPropertyChanged("RootDeviceType");
                }
            }
        }
        
        [DataMember()]
        public string RootDeviceName {
            get {
                return this._RootDeviceName;
            }
            set {
                if ((this._RootDeviceName != value)) {
                    this._RootDeviceName = value;
                    this.OnPropertyChanged("RootDeviceName");
                }
            }
        }
        
        [DataMember()]
        public string PlatformName {
            get {
                return this._PlatformName;
            }
            set {
                if ((this._PlatformName != value)) {
                    this._PlatformName = value;
                    this.OnPropertyChanged("PlatformName");
                }
            }
        }
        
        [DataMember()]
        public string ArchitectureName {
            get {
                return this._ArchitectureName;
            }
            set {
                if ((this._ArchitectureName != value)) {
                    this._ArchitectureName = value;
                    this.OnPropertyChanged("ArchitectureName");
                }
            }
        }
        
        [DataMember()]
        public string RegionName {
            get {
                return this._RegionName;
            }
            set {
                if ((this._RegionName != value)) {
                    this._RegionName = value;
                    this.OnPropertyChanged("RegionName");
                }
            }
        }

        [DataMember()]
        public Collection<Region> Regions {
            get {
                return this._Regions;
            }
            set {
                if ((value != null)) {
                    this._Regions = value;
                }
            }
        }

        [DataMember()]
        public Collection<AmazonVirtualMachineTemplate> CloudBlueprints {
            get {
                return this._CloudBlueprints;
            }
            set {
                if ((value != null)) {
                    this._CloudBlueprints = value;
                }
            }
        }

        private void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler;
            handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
    
    /// <summary>
    /// A Security Group represents a set of firewall rules to be associated with Instances
    /// </summary>
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class SecurityGroup : INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private string _Description;
        
        private string _AmazonOwnerId;
        
        private Nullable<int> _VpcId;
        
        private string _AmazonSecurityGroupId;
        
        private Collection<AmazonHostReservation> _CloudReservations = new Collection<AmazonHostReservation>();

        private Collection<Instance> _Instances = new Collection<Instance>();

        [DataMember()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [DataMember()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [DataMember()]
        public string Description {
            get {
                return this._Description;
            }
            set {
                if ((this._Description != value)) {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        
        [DataMember()]
        public string AmazonOwnerId {
            get {
                return this._AmazonOwnerId;
            }
            set {
                if ((this._AmazonOwnerId != value)) {
                    this._AmazonOwnerId = value;
                    this.OnPropertyChanged("AmazonOwnerId");
                }
            }
        }
        
        [DataMember()]
        public Nullable<int> VpcId {
            get {
                return this._VpcId;
            }
            set {
                if ((this._VpcId != value)) {
                    this._VpcId = value;
                    this.OnPropertyChanged("VpcId");
                }
            }
        }
        
        [DataMember()]
        public string AmazonSecurityGroupId {
            get {
                return this._AmazonSecurityGroupId;
            }
            set {
                if ((this._AmazonSecurityGroupId != value)) {
                    this._AmazonSecurityGroupId = value;
                    this.OnPropertyChanged("AmazonSecurityGroupId");
                }
            }
        }

        [DataMember()]
        public VirtualPrivateCloud VirtualPrivateCloud {
            get;
            set;
        }

        [DataMember()]
        public Region Region {
            get;
            set;
        }

        [DataMember()]
        public Collection<AmazonHostReservation> CloudReservations {
            get {
                return this._CloudReservations;
            }
            set {
                if ((value != null)) {
                    this._CloudReservations = value;
                }
            }
        }

        [DataMember()]
        public Collection<Instance> Instances {
            get {
                return this._Instances;
            }
            set {
                if ((value != null)) {
                    this._Instances = value;
                }
            }
        }

        private void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler;
            handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
    
    /// <summary>
    /// A Key Pair consists of a Private Key and a Public Key which are used for authentication when accessing remote systems 
    /// </summary>
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class KeyPair : INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private string _Fingerprint;
        
        private string _SecretKey;
        
        private bool _IsBeingCreated;
        
        private bool _IsDeleted;
        
        private bool _IsBeingDeleted;
        
        private Nullable<System.Guid> _ProvisioningGroupId;
        
        private Nullable<System.Guid> _VirtualMachineId;
        
        private Collection<Instance> _Instances = new Collection<Instance>();

        private Collection<AmazonHostReservation> _AmazonHostReservations = new Collection<AmazonHostReservation>();

        [DataMember()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [DataMember()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [DataMember()]
        public string Fingerprint {
            get {
                return this._Fingerprint;
            }
            set {
                if ((this._Fingerprint != value)) {
                    this._Fingerprint = value;
                    this.OnPropertyChanged("Fingerprint");
                }
            }
        }
        
        [DataMember()]
        public string SecretKey {
            get {
                return this._SecretKey;
            }
            set {
                if ((this._SecretKey != value)) {
                    this._SecretKey = value;
                    this.OnPropertyChanged("SecretKey");
                }
            }
        }
        
        [DataMember()]
        public bool IsBeingCreated {
            get {
                return this._IsBeingCreated;
            }
            set {
                if ((this._IsBeingCreated != value)) {
                    this._IsBeingCreated = value;
                    this.OnPropertyChanged("IsBeingCreated");
                }
            }
        }
        
        [DataMember()]
        public bool IsDeleted {
            get {
                return this._IsDeleted;
            }
            set {
                if ((this._IsDeleted != value)) {
                    this._IsDeleted = value;
                    this.OnPropertyChanged("IsDeleted");
                }
            }
        }
        
        [DataMember()]
        public bool IsBeingDeleted {
            get {
                return this._IsBeingDeleted;
            }
            set {
                if ((this._IsBeingDeleted != value)) {
                    this._IsBeingDeleted = value;
                    this.OnPropertyChanged("IsBeingDeleted");
                }
            }
        }
        
        [DataMember()]
        public Nullable<System.Guid> ProvisioningGroupId {
            get {
                return this._ProvisioningGroupId;
            }
            set {
                if ((this._ProvisioningGroupId != value)) {
                    this._ProvisioningGroupId = value;
                    this.OnPropertyChanged("ProvisioningGroupId");
                }
            }
        }
        
        [DataMember()]
        public Nullable<System.Guid> VirtualMachineId {
            get {
                return this._VirtualMachineId;
            }
            set {
                if ((this._VirtualMachineId != value)) {
                    this._VirtualMachineId = value;
                    this.OnPropertyChanged("VirtualMachineId");
                }
            }
        }

        [DataMember()]
        public Region Region {
            get;
            set;
        }

        [DataMember()]
        public Collection<Instance> Instances {
            get {
                return this._Instances;
            }
            set {
                if ((value != null)) {
                    this._Instances = value;
                }
            }
        }

        [DataMember()]
        public Collection<AmazonHostReservation> AmazonHostReservations {
            get {
                return this._AmazonHostReservations;
            }
            set {
                if ((value != null)) {
                    this._AmazonHostReservations = value;
                }
            }
        }

        private void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler;
            handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
    
    /// <summary>
    /// An Availability Zone represents a set of compute resources within a geographic location (Region)
    /// </summary>
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class AvailabilityZone : INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private string _AvailabilityZoneState;
        
        private string _Message;
        
        private string _RegionName;
        
        private Collection<ElasticBlockStorageVolume> _ElasticBlockStorageVolumes = new Collection<ElasticBlockStorageVolume>();

        private Collection<Subnet> _Subnets = new Collection<Subnet>();

        private Collection<ElasticLoadBalancer> _ElasticLoadBalancers = new Collection<ElasticLoadBalancer>();

        private Collection<AmazonHostReservation> _CloudReservations = new Collection<AmazonHostReservation>();

        private Collection<Instance> _Instances = new Collection<Instance>();

        [DataMember()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [DataMember()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [DataMember()]
        public string AvailabilityZoneState {
            get {
                return this._AvailabilityZoneState;
            }
            set {
                if ((this._AvailabilityZoneState != value)) {
                    this._AvailabilityZoneState = value;
                    this.OnPropertyChanged("AvailabilityZoneState");
                }
            }
        }
        
        [DataMember()]
        public string Message {
            get {
                return this._Message;
            }
            set {
                if ((this._Message != value)) {
                    this._Message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }
        
        [DataMember()]
        public string RegionName {
            get {
                return this._RegionName;
            }
            set {
                if ((this._RegionName != value)) {
                    this._RegionName = value;
                    this.OnPropertyChanged("RegionName");
                }
            }
        }

        [DataMember()]
        public Region Region {
            get;
            set;
        }

        [DataMember()]
        public Collection<ElasticBlockStorageVolume> ElasticBlockStorageVolumes {
            get {
                return this._ElasticBlockStorageVolumes;
            }
            set {
                if ((value != null)) {
                    this._ElasticBlockStorageVolumes = value;
                }
            }
        }

        [DataMember()]
        public Collection<Subnet> Subnets {
            get {
                return this._Subnets;
            }
            set {
                if ((value != null)) {
                    this._Subnets = value;
                }
            }
        }

        [DataMember()]
        public Collection<ElasticLoadBalancer> ElasticLoadBalancers {
            get {
                return this._ElasticLoadBalancers;
            }
            set {
                if ((value != null)) {
                    this._ElasticLoadBalancers = value;
                }
            }
        }

        [DataMember()]
        public Collection<AmazonHostReservation> CloudReservations {
            get {
                return this._CloudReservations;
            }
            set {
                if ((value != null)) {
                    this._CloudReservations = value;
                }
            }
        }

        [DataMember()]
        public Collection<Instance> Instances {
            get {
                return this._Instances;
            }
            set {
                if ((value != null)) {
                    this._Instances = value;
                }
            }
        }

        private void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler;
            handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
    
    /// <summary>
    /// An Access Key is used to support API operations.  Each Account in Amazon has a unique set of keys.  They will not work on any other account, although they are only used for authentication - so they are not tied to a specific region.
    /// </summary>
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class AccessKey : INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private string _AmazonAccessKeyID;
        
        private string _SecretAccessKey;
        
        private System.Guid _ManagementEndpointId;
        
        private Collection<Region> _Regions = new Collection<Region>();

        [DataMember()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [DataMember()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [DataMember()]
        public string AmazonAccessKeyID {
            get {
                return this._AmazonAccessKeyID;
            }
            set {
                if ((this._AmazonAccessKeyID != value)) {
                    this._AmazonAccessKeyID = value;
                    this.OnPropertyChanged("AmazonAccessKeyID");
                }
            }
        }
        
        [DataMember()]
        public string SecretAccessKey {
            get {
                return this._SecretAccessKey;
            }
            set {
                if ((this._SecretAccessKey != value)) {
                    this._SecretAccessKey = value;
                    this.OnPropertyChanged("SecretAccessKey");
                }
            }
        }
        
        [DataMember()]
        public System.Guid ManagementEndpointId {
            get {
                return this._ManagementEndpointId;
            }
            set {
                if ((this._ManagementEndpointId != value)) {
                    this._ManagementEndpointId = value;
                    this.OnPropertyChanged("ManagementEndpointId");
                }
            }
        }

        [DataMember()]
        public Collection<Region> Regions {
            get {
                return this._Regions;
            }
            set {
                if ((value != null)) {
                    this._Regions = value;
                }
            }
        }

        private void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler;
            handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
