namespace WellaNor.UcsModel
{
    using WellaNor.Repository;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;
    
    [GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "5.2.0.0")]
    public class UcsModelEntities : RepositoryServiceContext
    {

        /// <summary>
        /// Constant for the Model class associated by this service context.
        /// </summary>
        public const string UcsModelEntitiesApplicationName = "UcsModel";

        /// <summary>
        /// Select Boot Policy and Service Profile Template Task Name.
        /// </summary>
        public const string SelectBootPolicyandServiceProfileTemplateTaskName = "Select Boot Policy and Service Profile Template";

        /// <summary>
        /// Full Access To Model Task Name.
        /// </summary>
        public const string FullAccessToModelTaskName = "Full Access To Model";

        /// <summary>
        /// DEM Access To Model Task Name.
        /// </summary>
        public const string DEMAccessToModelTaskName = "DEM Access To Model";

        /// <summary>
        /// Constant value for the ServiceProfiles EntitySet name. 
        /// </summary>
        public const string ServiceProfilesEntitySetName = "ServiceProfiles";

        /// <summary>
        /// Constant value for the ServiceProfileTemplates EntitySet name. 
        /// </summary>
        public const string ServiceProfileTemplatesEntitySetName = "ServiceProfileTemplates";

        /// <summary>
        /// Constant value for the Pools EntitySet name. 
        /// </summary>
        public const string PoolsEntitySetName = "Pools";

        /// <summary>
        /// Constant value for the ManagementEndpoints EntitySet name. 
        /// </summary>
        public const string ManagementEndpointsEntitySetName = "ManagementEndpoints";

        /// <summary>
        /// Constant value for the ManagementEndpointProperties EntitySet name. 
        /// </summary>
        public const string ManagementEndpointPropertiesEntitySetName = "ManagementEndpointProperties";

        /// <summary>
        /// Constant value for the PhysicalControllers EntitySet name. 
        /// </summary>
        public const string PhysicalControllersEntitySetName = "PhysicalControllers";

        /// <summary>
        /// Constant value for the PhysicalMachines EntitySet name. 
        /// </summary>
        public const string PhysicalMachinesEntitySetName = "PhysicalMachines";

        /// <summary>
        /// Constant value for the PhysicalNetworks EntitySet name. 
        /// </summary>
        public const string PhysicalNetworksEntitySetName = "PhysicalNetworks";

        /// <summary>
        /// Constant value for the PhysicalMachineProperties EntitySet name. 
        /// </summary>
        public const string PhysicalMachinePropertiesEntitySetName = "PhysicalMachineProperties";

        /// <summary>
        /// Constant value for the PhysicalStorages EntitySet name. 
        /// </summary>
        public const string PhysicalStoragesEntitySetName = "PhysicalStorages";

        /// <summary>
        /// Constant value for the VirtualMachineProperties EntitySet name. 
        /// </summary>
        public const string VirtualMachinePropertiesEntitySetName = "VirtualMachineProperties";

        /// <summary>
        /// Constant value for the VirtualMachines EntitySet name. 
        /// </summary>
        public const string VirtualMachinesEntitySetName = "VirtualMachines";

        /// <summary>
        /// Constant value for the VirtualMachineTemplates EntitySet name. 
        /// </summary>
        public const string VirtualMachineTemplatesEntitySetName = "VirtualMachineTemplates";

        /// <summary>
        /// Constant value for the ConnectionCredentials EntitySet name. 
        /// </summary>
        public const string ConnectionCredentialsEntitySetName = "ConnectionCredentials";

        /// <summary>
        /// Constant value for the Users EntitySet name. 
        /// </summary>
        public const string UsersEntitySetName = "Users";

        /// <summary>
        /// Constant value for the Tenants EntitySet name. 
        /// </summary>
        public const string TenantsEntitySetName = "Tenants";

        /// <summary>
        /// Constant value for the BootPolicies EntitySet name. 
        /// </summary>
        public const string BootPoliciesEntitySetName = "BootPolicies";

        /// <summary>
        /// Initializes a new UcsModelEntities object.
        /// </summary>
        public UcsModelEntities(global::System.Uri serviceRoot) : 
                base(serviceRoot)
        {
        }

        /// <summary>
        /// There are no comments for ServiceProfiles in the schema.
        /// </summary>
        public RepositoryServiceQuery<ServiceProfile> ServiceProfiles
        {
            get
            {
                return new RepositoryServiceQuery<ServiceProfile>(this, ServiceProfilesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for ServiceProfiles in the schema.
        /// </summary>
        public void AddToServiceProfiles(ServiceProfile value)
        {
            this.AddObject(ServiceProfilesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for ServiceProfileTemplates in the schema.
        /// </summary>
        public RepositoryServiceQuery<ServiceProfileTemplate> ServiceProfileTemplates
        {
            get
            {
                return new RepositoryServiceQuery<ServiceProfileTemplate>(this, ServiceProfileTemplatesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for ServiceProfileTemplates in the schema.
        /// </summary>
        public void AddToServiceProfileTemplates(ServiceProfileTemplate value)
        {
            this.AddObject(ServiceProfileTemplatesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for Pools in the schema.
        /// </summary>
        public RepositoryServiceQuery<Pool> Pools
        {
            get
            {
                return new RepositoryServiceQuery<Pool>(this, PoolsEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for Pools in the schema.
        /// </summary>
        public void AddToPools(Pool value)
        {
            this.AddObject(PoolsEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for ManagementEndpoints in the schema.
        /// </summary>
        public RepositoryServiceQuery<ManagementEndpoint> ManagementEndpoints
        {
            get
            {
                return new RepositoryServiceQuery<ManagementEndpoint>(this, ManagementEndpointsEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for ManagementEndpoints in the schema.
        /// </summary>
        public void AddToManagementEndpoints(ManagementEndpoint value)
        {
            this.AddObject(ManagementEndpointsEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for ManagementEndpointProperties in the
        /// schema.
        /// </summary>
        public RepositoryServiceQuery<ManagementEndpointProperty> ManagementEndpointProperties
        {
            get
            {
                return new RepositoryServiceQuery<ManagementEndpointProperty>(this, ManagementEndpointPropertiesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for ManagementEndpointProperties in the
        /// schema.
        /// </summary>
        public void AddToManagementEndpointProperties(ManagementEndpointProperty value)
        {
            this.AddObject(ManagementEndpointPropertiesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for PhysicalControllers in the schema.
        /// </summary>
        public RepositoryServiceQuery<PhysicalController> PhysicalControllers
        {
            get
            {
                return new RepositoryServiceQuery<PhysicalController>(this, PhysicalControllersEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for PhysicalControllers in the schema.
        /// </summary>
        public void AddToPhysicalControllers(PhysicalController value)
        {
            this.AddObject(PhysicalControllersEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for PhysicalMachines in the schema.
        /// </summary>
        public RepositoryServiceQuery<PhysicalMachine> PhysicalMachines
        {
            get
            {
                return new RepositoryServiceQuery<PhysicalMachine>(this, PhysicalMachinesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for PhysicalMachines in the schema.
        /// </summary>
        public void AddToPhysicalMachines(PhysicalMachine value)
        {
            this.AddObject(PhysicalMachinesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for PhysicalNetworks in the schema.
        /// </summary>
        public RepositoryServiceQuery<PhysicalNetwork> PhysicalNetworks
        {
            get
            {
                return new RepositoryServiceQuery<PhysicalNetwork>(this, PhysicalNetworksEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for PhysicalNetworks in the schema.
        /// </summary>
        public void AddToPhysicalNetworks(PhysicalNetwork value)
        {
            this.AddObject(PhysicalNetworksEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for PhysicalMachineProperties in the schema.
        /// </summary>
        public RepositoryServiceQuery<PhysicalMachineProperty> PhysicalMachineProperties
        {
            get
            {
                return new RepositoryServiceQuery<PhysicalMachineProperty>(this, PhysicalMachinePropertiesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for PhysicalMachineProperties in the schema.
        /// </summary>
        public void AddToPhysicalMachineProperties(PhysicalMachineProperty value)
        {
            this.AddObject(PhysicalMachinePropertiesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for PhysicalStorages in the schema.
        /// </summary>
        public RepositoryServiceQuery<PhysicalStorage> PhysicalStorages
        {
            get
            {
                return new RepositoryServiceQuery<PhysicalStorage>(this, PhysicalStoragesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for PhysicalStorages in the schema.
        /// </summary>
        public void AddToPhysicalStorages(PhysicalStorage value)
        {
            this.AddObject(PhysicalStoragesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for VirtualMachineProperties in the schema.
        /// </summary>
        public RepositoryServiceQuery<VirtualMachineProperty> VirtualMachineProperties
        {
            get
            {
                return new RepositoryServiceQuery<VirtualMachineProperty>(this, VirtualMachinePropertiesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for VirtualMachineProperties in the schema.
        /// </summary>
        public void AddToVirtualMachineProperties(VirtualMachineProperty value)
        {
            this.AddObject(VirtualMachinePropertiesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for VirtualMachines in the schema.
        /// </summary>
        public RepositoryServiceQuery<VirtualMachine> VirtualMachines
        {
            get
            {
                return new RepositoryServiceQuery<VirtualMachine>(this, VirtualMachinesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for VirtualMachines in the schema.
        /// </summary>
        public void AddToVirtualMachines(VirtualMachine value)
        {
            this.AddObject(VirtualMachinesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for VirtualMachineTemplates in the schema.
        /// </summary>
        public RepositoryServiceQuery<VirtualMachineTemplate> VirtualMachineTemplates
        {
            get
            {
                return new RepositoryServiceQuery<VirtualMachineTemplate>(this, VirtualMachineTemplatesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for VirtualMachineTemplates in the schema.
        /// </summary>
        public void AddToVirtualMachineTemplates(VirtualMachineTemplate value)
        {
            this.AddObject(VirtualMachineTemplatesEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for ConnectionCredentials in the schema.
        /// </summary>
        public RepositoryServiceQuery<ConnectionCredential> ConnectionCredentials
        {
            get
            {
                return new RepositoryServiceQuery<ConnectionCredential>(this, ConnectionCredentialsEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for ConnectionCredentials in the schema.
        /// </summary>
        public void AddToConnectionCredentials(ConnectionCredential value)
        {
            this.AddObject(ConnectionCredentialsEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for Users in the schema.
        /// </summary>
        public RepositoryServiceQuery<User> Users
        {
            get
            {
                return new RepositoryServiceQuery<User>(this, UsersEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for Users in the schema.
        /// </summary>
        public void AddToUsers(User value)
        {
            this.AddObject(UsersEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for Tenants in the schema.
        /// </summary>
        public RepositoryServiceQuery<Tenant> Tenants
        {
            get
            {
                return new RepositoryServiceQuery<Tenant>(this, TenantsEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for Tenants in the schema.
        /// </summary>
        public void AddToTenants(Tenant value)
        {
            this.AddObject(TenantsEntitySetName, value);
        }
        /// <summary>
        /// There are no comments for BootPolicies in the schema.
        /// </summary>
        public RepositoryServiceQuery<BootPolicy> BootPolicies
        {
            get
            {
                return new RepositoryServiceQuery<BootPolicy>(this, BootPoliciesEntitySetName);
            }
        }

        /// <summary>
        /// There are no comments for BootPolicies in the schema.
        /// </summary>
        public void AddToBootPolicies(BootPolicy value)
        {
            this.AddObject(BootPoliciesEntitySetName, value);
        }
    }

    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    public class ServiceProfile : global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        [DataMemberAttribute()]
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

        [DataMemberAttribute()]
        public string PnDn
        {
            get
            {
                return _PnDn;
            }
            set
            {
                if (_PnDn != value)
                {
                    _PnDn = value;
                    OnPropertyChanged("PnDn");
                }
            }

        }
        private string _PnDn;

        [DataMemberAttribute()]
        public string Dn
        {
            get
            {
                return _Dn;
            }
            set
            {
                if (_Dn != value)
                {
                    _Dn = value;
                    OnPropertyChanged("Dn");
                }
            }

        }
        private string _Dn;
        [DataMemberAttribute()]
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
        #endregion
        #region Complex Properties

        /// <summary>
        /// There are no comments for VirtualMachine in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public VirtualMachine VirtualMachine
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for Tenant in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Tenant Tenant
        {
            get;
            set;
        }
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    public class ServiceProfileTemplate : global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        [DataMemberAttribute()]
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

        [DataMemberAttribute()]
        public string Dn
        {
            get
            {
                return _Dn;
            }
            set
            {
                if (_Dn != value)
                {
                    _Dn = value;
                    OnPropertyChanged("Dn");
                }
            }

        }
        private string _Dn;
        [DataMemberAttribute()]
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

        [DataMemberAttribute()]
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
        #endregion
        #region Complex Properties

        /// <summary>
        /// There are no comments for Tenant in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Tenant Tenant
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for VirtualMachineTemplate in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate> VirtualMachineTemplates
        {
            get
            {
                return _VirtualMachineTemplates;
            }
            set
            {
                if ((value != null))
                {
                    _VirtualMachineTemplates = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate> _VirtualMachineTemplates = new global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate>();
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    public class Pool : global::System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Pool Id property name
        /// </summary>
        public const string PoolIdPropertyName = "__cisco.Pool.ID";
        #region Primitive Properties

        [DataMemberAttribute()]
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

        [DataMemberAttribute()]
        public string Dn
        {
            get
            {
                return _Dn;
            }
            set
            {
                if (_Dn != value)
                {
                    _Dn = value;
                    OnPropertyChanged("Dn");
                }
            }

        }
        private string _Dn;
        [DataMemberAttribute()]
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

        [DataMemberAttribute()]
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
        #endregion
        #region Complex Properties

        /// <summary>
        /// There are no comments for Tenant in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Tenant Tenant
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for PhysicalMachine in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<PhysicalMachine> PhysicalMachines
        {
            get
            {
                return _PhysicalMachines;
            }
            set
            {
                if ((value != null))
                {
                    _PhysicalMachines = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<PhysicalMachine> _PhysicalMachines = new global::System.Collections.ObjectModel.Collection<PhysicalMachine>();
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Method to generate UCS Manager Appropriate Name from the given GUID
        /// </summary>
        /// <param name="hostReservationID">Guid of the host reservation</param>
        /// <returns>UCS Manager Appropriate Name</returns>
        public static string GenerateUcsPoolName(global::System.Guid hostReservationID)
        {
            return hostReservationID.ToString().Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty);
        }
        #endregion
    }

    [global::System.Data.Services.Common.DataServiceKeyAttribute("ManagementEndpointID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    public class ManagementEndpoint : global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        [DataMemberAttribute()]
        public System.Guid ManagementEndpointID
        {
            get
            {
                return _ManagementEndpointID;
            }
            set
            {
                if (_ManagementEndpointID != value)
                {
                    _ManagementEndpointID = value;
                    OnPropertyChanged("ManagementEndpointID");
                }
            }

        }
        private System.Guid _ManagementEndpointID;

        [DataMemberAttribute()]
        public string ManagementUri
        {
            get
            {
                return _ManagementUri;
            }
            set
            {
                if (_ManagementUri != value)
                {
                    _ManagementUri = value;
                    OnPropertyChanged("ManagementUri");
                }
            }

        }
        private string _ManagementUri;

        [DataMemberAttribute()]
        public string ManagementEndpointName
        {
            get
            {
                return _ManagementEndpointName;
            }
            set
            {
                if (_ManagementEndpointName != value)
                {
                    _ManagementEndpointName = value;
                    OnPropertyChanged("ManagementEndpointName");
                }
            }

        }
        private string _ManagementEndpointName;

        [DataMemberAttribute()]
        public string ManagementEndpointDescription
        {
            get
            {
                return _ManagementEndpointDescription;
            }
            set
            {
                if (_ManagementEndpointDescription != value)
                {
                    _ManagementEndpointDescription = value;
                    OnPropertyChanged("ManagementEndpointDescription");
                }
            }

        }
        private string _ManagementEndpointDescription;

        [DataMemberAttribute()]
        public string InterfaceType
        {
            get
            {
                return _InterfaceType;
            }
            set
            {
                if (_InterfaceType != value)
                {
                    _InterfaceType = value;
                    OnPropertyChanged("InterfaceType");
                }
            }

        }
        private string _InterfaceType;

        [DataMemberAttribute()]
        public string DataCollectionStatus
        {
            get
            {
                return _DataCollectionStatus;
            }
            set
            {
                if (_DataCollectionStatus != value)
                {
                    _DataCollectionStatus = value;
                    OnPropertyChanged("DataCollectionStatus");
                }
            }

        }
        private string _DataCollectionStatus;
        #endregion
        #region Complex Properties

        /// <summary>
        /// There are no comments for PhysicalController in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public PhysicalController PhysicalController
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for ConnectionCredential in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public ConnectionCredential Credential
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for ManagementEndpointProperty in the
        /// schema.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<ManagementEndpointProperty> ManagementEndpointProperties
        {
            get
            {
                return _ManagementEndpointProperties;
            }
            set
            {
                if ((value != null))
                {
                    _ManagementEndpointProperties = value;
                }
            }
        }
        private global::System.Collections.ObjectModel.Collection<ManagementEndpointProperty> _ManagementEndpointProperties = new global::System.Collections.ObjectModel.Collection<ManagementEndpointProperty>();
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    [global::System.Data.Services.Common.DataServiceKeyAttribute("ManagementEndpointPropertyID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Serializable()]
    public class ManagementEndpointProperty : global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        [DataMemberAttribute()]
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

        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }

        }
        private string _Value;
        [DataMemberAttribute()]
        public System.Guid ManagementEndpointPropertyID
        {
            get
            {
                return _ManagementEndpointPropertyID;
            }
            set
            {
                if (_ManagementEndpointPropertyID != value)
                {
                    _ManagementEndpointPropertyID = value;
                    OnPropertyChanged("ManagementEndpointPropertyID");
                }
            }

        }
        private System.Guid _ManagementEndpointPropertyID;
        #endregion
        #region Complex Properties

        /// <summary>
        /// There are no comments for ManagementEndpoint in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public ManagementEndpoint ManagementEndpoint
        {
            get;
            set;
        }
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
