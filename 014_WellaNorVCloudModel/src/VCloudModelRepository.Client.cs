namespace WellaNor.VCloudModel
{
	using System;
	using System.Linq;
	using System.Data.Services.Common;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data.Services.Client;
	using System.Runtime.Serialization;
	using WellaNor.Repository;
	
	
	/// <summary>
	/// There are no comments for VCloudModelEntities in the schema.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "5.1.0.0")]
	public class VCloudModelEntities : WellaNor.Repository.RepositoryServiceContext
	{
		public const string VCloudModelEntitiesApplicationName = "VCloudModel";
		public const string FullAccessToVCloudModelTaskName = "Full Access To VCloud Model";
		public const string SelectItemsfromthevCloudLibraryTaskName = "Select Items from the vCloud Library";
		public const string VcloudServersEntitySetName = "VcloudServers";
		public const string OrganizationsEntitySetName = "Organizations";
		public const string VAppTemplatesEntitySetName = "VAppTemplates";
        
		public VCloudModelEntities(System.Uri serviceRoot) : 
				base(serviceRoot)
		{
		}
		
		/// <summary>
		/// There are no comments for VcloudServers in the schema.
		/// </summary>
		public WellaNor.Repository.RepositoryServiceQuery<VcloudServer> VcloudServers
		{
			get
			{
				return new WellaNor.Repository.RepositoryServiceQuery<VcloudServer>(this, "VcloudServers");
			}
		}

		/// <summary>
		/// There are no comments for VcloudServers in the schema.
		/// </summary>
		public void AddToVcloudServers(VcloudServer value)
		{
			this.AddObject("VcloudServers", value);
		}

		/// <summary>
		/// There are no comments for Organizations in the schema.
		/// </summary>
		public WellaNor.Repository.RepositoryServiceQuery<Organization> Organizations
		{
			get
			{
				return new WellaNor.Repository.RepositoryServiceQuery<Organization>(this, "Organizations");
			}
		}
		
		/// <summary>
		/// There are no comments for Organizations in the schema.
		/// </summary>
		public void AddToOrganizations(Organization value)
		{
		    this.AddObject("Organizations", value);
		}

		/// <summary>
		/// There are no comments for VAppTemplates in the schema.
		/// </summary>
		public WellaNor.Repository.RepositoryServiceQuery<VAppTemplate> VAppTemplates
		{
			get
			{
				return new WellaNor.Repository.RepositoryServiceQuery<VAppTemplate>(this, "VAppTemplates");
			}
		}
		
		/// <summary>
		/// There are no comments for VAppTemplates in the schema.
		/// </summary>
		public void AddToVAppTemplates(VAppTemplate value)
		{
		    this.AddObject("VAppTemplates", value);
		}
	}

	/// <summary>
	/// A vCloud API endpoint
	/// </summary>
	[Serializable()]
	[DataServiceKeyAttribute(new string[] {
				"Id"})]
	[DataContractAttribute(IsReference=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.1.0.0")]
	public class VcloudServer : INotifyPropertyChanged
	{		
		private int _Id;
		private System.Guid _EndpointId;
		private System.Collections.ObjectModel.Collection<Organization> _Organizations = new System.Collections.ObjectModel.Collection<Organization>();
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((_Id != value))
				{
					this._Id = value;
					this.OnPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public System.Guid EndpointId
		{
			get
			{
				return this._EndpointId;
			}
			set
			{
				if ((_EndpointId != value))
				{
					this._EndpointId = value;
					this.OnPropertyChanged("EndpointId");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for Organizations in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public System.Collections.ObjectModel.Collection<Organization> Organizations
		{
			get
			{
				return this._Organizations;
			}
			set
			{
				if ((value != null))
				{
					this._Organizations = value;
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

    /// <summary>
    /// An Organization in vCloud Server
    /// </summary>
	[Serializable()]
	[DataServiceKeyAttribute(new string[] {
				"Id"})]
	[DataContractAttribute(IsReference=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.1.0.0")]
	public class Organization : INotifyPropertyChanged
	{
		
		private int _Id;

		private string _Href;
        
		private string _UniqueId;
        
		private string _Name;

		private System.Collections.ObjectModel.Collection<VAppTemplate> _VAppTemplates = new System.Collections.ObjectModel.Collection<VAppTemplate>();
        
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((_Id != value))
				{
					this._Id = value;
					this.OnPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public string Href
		{
			get
			{
				return this._Href;
			}
			set
			{
				if ((_Href != value))
				{
					this._Href = value;
					this.OnPropertyChanged("Href");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public string UniqueId
		{
			get
			{
				return this._UniqueId;
			}
			set
			{
				if ((_UniqueId != value))
				{
					this._UniqueId = value;
					this.OnPropertyChanged("UniqueId");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((_Name != value))
				{
					this._Name = value;
					this.OnPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for VcloudServer in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public VcloudServer VcloudServer
		{
			get; set;
		}

		/// <summary>
		/// There are no comments for VAppTemplates in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public System.Collections.ObjectModel.Collection<VAppTemplate> VAppTemplates
		{
			get
			{
				return this._VAppTemplates;
			}
			set
			{
				if ((value != null))
				{
					this._VAppTemplates = value;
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
    
	/// <summary>
	/// The representation of a vCloud Template
	/// </summary>
	[Serializable()]
	[DataServiceKeyAttribute(new string[] {
				"Id"})]
	[DataContractAttribute(IsReference=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.1.0.0")]
	public class VAppTemplate : INotifyPropertyChanged
	{	
		private int _Id;
		
		private string _Href;
		
		private string _UniqueId;
		
		private string _Name;
		
		private string _Description;

		private long _TotalDiskSizeInGB;
        
		private int _TotalCpuCount;
        
		private long _TotalMemoryInMB;

		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((_Id != value))
				{
					this._Id = value;
					this.OnPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public string Href
		{
			get
			{
				return this._Href;
			}
			set
			{
				if ((_Href != value))
				{
					this._Href = value;
					this.OnPropertyChanged("Href");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public string UniqueId
		{
			get
			{
				return this._UniqueId;
			}
			set
			{
				if ((_UniqueId != value))
				{
					this._UniqueId = value;
					this.OnPropertyChanged("UniqueId");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((_Name != value))
				{
					this._Name = value;
					this.OnPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((_Description != value))
				{
					this._Description = value;
					this.OnPropertyChanged("Description");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public long TotalDiskSizeInGB
		{
			get
			{
				return this._TotalDiskSizeInGB;
			}
			set
			{
				if ((_TotalDiskSizeInGB != value))
				{
					this._TotalDiskSizeInGB = value;
					this.OnPropertyChanged("TotalDiskSizeInGB");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public int TotalCpuCount
		{
			get
			{
				return this._TotalCpuCount;
			}
			set
			{
				if ((_TotalCpuCount != value))
				{
					this._TotalCpuCount = value;
					this.OnPropertyChanged("TotalCpuCount");
				}
			}
		}
		
		/// <summary>
		/// There are no comments for vCloud entities in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public long TotalMemoryInMB
		{
			get
			{
				return this._TotalMemoryInMB;
			}
			set
			{
				if ((_TotalMemoryInMB != value))
				{
					this._TotalMemoryInMB = value;
					this.OnPropertyChanged("TotalMemoryInMB");
				}
			}
		}		

		/// <summary>
		/// There are no comments for Organization in the schema.
		/// </summary>
		[DataMemberAttribute()]
		public Organization Organization
		{
			get; set;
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
