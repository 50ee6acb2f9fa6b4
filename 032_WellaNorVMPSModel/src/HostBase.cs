/*
 * Data-contract types for virtualization hosts, layered by inheritance. HostBase holds identifiers
 * and hardware facts, Host adds memory, storage, counts, tracking times and a cost profile, and
 * HostEx adds related objects for the user interface plus a property list. HostFull adds lists of
 * NICs, storages, agents and resource pools, while Cluster and HostCapacityInfo extend those with
 * child hosts and capacity figures. Setting an object-valued property copies its ID, and sometimes
 * its name, into the plain fields that services use. HostFull stamps the host's ID onto each NIC,
 * storage or pool it adds, so ID should be set before those lists are filled.
 */
namespace WellaNor.VMPS.Model
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	[Serializable]
	public class HostBase : VrmEntity
	{
		/// <summary>
		/// These three aliases over ID, Name and Description carry no DataMember, so they add no
		/// members of their own to the contract.
		/// </summary>
		public Guid HostID { get { return ID; } set { base.ID = value; } }
		public string HostName { get { return Name; } set { Name = value; } }
		public string Comments { get { return Description; } set { Description = value; } }
		[DataMember]
		public Guid ClusterHostID { get; set; }
		[DataMember]
		public Guid PhysicalLocationID { get; set; }
		[DataMember]
		public Guid CostProfileID { get; set; }
		[DataMember]
		public Guid ManagementEndpointID { get; set; }
		[DataMember]
		public Guid EnterpriseAdminGroupID { get; set; }
		[DataMember]
		public Guid ProxyAgentID { get; set; }
		[DataMember]
		public HostState State { get; set; }
		[DataMember]
		public string OsType { get; set; }
		[DataMember]
		public string Manufacturer { get; set; }
		[DataMember]
		public string Model { get; set; }
		[DataMember]
		public bool IsCluster { get; set; }
		[DataMember]
		public int Processors { get; set; }
		[DataMember]
		public int ProcessorSpeed { get; set; }
		[DataMember]
		public string ProcessorType { get; set; }
		[DataMember]
		public bool ProxyAgentAlive { get; set; }
		[DataMember]
		public string DnsName { get; set; }
		[DataMember]
		public string ProxyAgentName { get; set; }
    	[DataMember]
    	public string Uuid { get; set; }
    	[DataMember]
    	public byte AllocationType { get; set; }
        [DataMember]
        public bool? IsTpmEnabled { get; set; }

    	public HostBase(){}
    	public HostBase(HostBase host) { Copy(host); }
	}

	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	[Serializable]
    [KnownType(typeof(HostFull))]
	public class Host : HostBase, IHasTrackingTime
	{
        private CostProfile costProfile;

		[DataMember]
		public long MemoryTotalInMB { get; set; }
		public long MemoryTotalInGB
		{
			// Dividing as decimal and calling Math.Round uses banker's rounding: 1536 MB is 1.5
			// and gives 2, 2560 MB is 2.5 and also gives 2, and 1600 MB gives 2.
			get { return (long) Math.Round(((decimal) MemoryTotalInMB)/((decimal) 1024)); }
			// Writing 3 stores 3072 MB, so a round trip through this property is exact only for
			// whole gigabytes.
			set { MemoryTotalInMB = value*1024; }			
		}
		[DataMember]
		public bool? CollectData { get; set; }
		[DataMember]
		public long MemoryUsedInMB { get; set; }
		[DataMember]
		public long StorageTotalInGB { get; set; }
		[DataMember]
		public long AllocatedStorageGB { get; set; }
		[DataMember]
		public string CostProfileName { get; set; }
		[DataMember]
		public string LocationName { get; set; }
		[DataMember]
		public bool IsAgentAlive { get; set; }
		[DataMember]
		public int HostReservationCount { get; set; }
        [DataMember]
        public int VirtualMachineCount { get; set; }

        #region IHasTrackingTime Members
        [DataMember]
        public DateTime? CreatedAt { get; set; }
        [DataMember]
        public DateTime? UpdatedAt { get; set; }
        [DataMember]
        public DateTime? DeletedAt { get; set; }
        #endregion

        /// <summary>
        /// Object is used to populate user interface.
        /// When saving or sending to service use CostProfileID.
        /// When setting CostProfile CostProfileID and CostProfileName will be set.
        /// </summary>
        [DataMember]
        public CostProfile CostProfile
        {
            get
            {
                return costProfile;
            }
            set
            {
                costProfile = value;
                // Unlike the object-valued setters in HostEx, this one also clears on null,
                // setting CostProfileID to Guid.Empty and CostProfileName to null.
                if (costProfile != null)
                {
                    CostProfileID = costProfile.ID;
                    CostProfileName = costProfile.Name;
                }
                else
                {
                    CostProfileID = Guid.Empty;
                    CostProfileName = null;
                }
            }
        }

        public Host() { }
        public Host(Host host) { Copy(host); }

        public decimal MemoryCost
        {
            get
            {
                if (CostProfile != null)
                    return CostProfile.MemoryCost;
                // With no cost profile attached, the cost reads as zero rather than failing.
                return new decimal(0.00);
            }
        }
        public decimal DiskCost
        {
            get
            {
                if (CostProfile != null)
                    return CostProfile.DiskCost;
                return new decimal(0.00);
            }
        }
	}


    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class HostEx : Host, IHasProperties
    {
        #region Private Fields
        private PhysicalLocation location;
        private EnterpriseAdminGroup entepriseAdminGroup;
        private Agent provisioingAgent;
        private Host parent;

        private PropertyList properties = new PropertyList();
        #endregion

        /// <summary>
        /// Object is used to populate user interface.
        /// When saving or sending to service use PhysicalLocationID.
        /// When setting Location PhysicalLocationID and LocationName will be set.
        /// </summary>
        [DataMember]
        public PhysicalLocation Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
                // Only a non-null location updates PhysicalLocationID and LocationName, and null
                // keeps the previous ID and name.
                if (value != null)
                {
                    PhysicalLocationID = value.ID;
                    LocationName = value.Name;
                }
            }
        }

        /// <summary>
        /// Object is used to populate user interface.
        /// When saving or sending to service use EnterpriseAdminGroupID.
        /// When setting Group EnterpriseAdminGroupID will be set.
        /// </summary>
        [DataMember]
        public EnterpriseAdminGroup EnterpriseAdminGroup
        {
            get
            {
                return entepriseAdminGroup;
            }
            set
            {
                entepriseAdminGroup = value;
                // Only the ID is copied, because HostBase has no field for a group name; null
                // leaves EnterpriseAdminGroupID unchanged.
                if (value != null)
                {
                    EnterpriseAdminGroupID = value.ID;
                }
            }
        }

        [DataMember]
        public PropertyList Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public void AddProperty(NameValue property)
        {
            // Both AddProperty overloads write to the backing field, which the Properties setter
            // may have replaced or set to null.
            properties.Add(property);
        }

        public void AddProperty(string name, string value)
        {
            NameValue nv = new NameValue() { Name = name, Value = value };
            properties.Add(nv);
        }

        /// <summary>
        /// Object is used to populate the user interface, excluding host groups.
        /// When saving use ClusterHostID.
        /// When setting Parent ClusterHostID will be set.
        /// </summary>
        [DataMember]
        public Host Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                // Assigning null leaves ClusterHostID as it was, so the stored ID can still name
                // an earlier parent.
                if (parent != null)
                {
                    ClusterHostID = parent.ID;
                }
            }
        }

        /// <summary>
        /// Object is used to populate user interface.
        /// When saving or sending to service use ProxyAgentID.
        /// When setting Agent ProxyAgentID and ProxyAgentName will be set.
        /// </summary>
        [DataMember]
        public Agent ProvisioningAgent
        {
            get
            {
                return provisioingAgent;
            }
            set
            {
                provisioingAgent = value;
                // Both ProxyAgentID and ProxyAgentName change only for a non-null agent.
                if (value != null)
                {
                    ProxyAgentID = value.ID;
                    ProxyAgentName = value.Name;
                }
            }
        }

        public HostEx() { }

    }

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class HostFull : HostEx
    {
        [DataMember]
        public List<HostNic> NetworkCards
        {
            get { return networkCards; }
            set
            {
                // The null check rebuilds the list when no field initializer ran, as happens with
                // the data contract serializer, which creates objects without calling
                // constructors. Items are copied into the owned list through AddHostNic, so the
                // caller's list is not kept and each NIC gets this host's ID.
                if (networkCards == null) networkCards = new List<HostNic>();
                networkCards.Clear();
                if (value == null) return;
                foreach (HostNic nic in value)
                    AddHostNic(nic);
            }
        }
        [DataMember]
        public List<HostStorage> Storages
        {
            get { return storages; }
			set
			{
				if (storages == null) storages = new List<HostStorage>();
				storages.Clear();
				if (value == null) return;
				// The total is reset only for a non-null value. Storages of 100 and 250 GB give
				// 350, while assigning null empties the list and keeps the old total.
				StorageTotalInGB = 0;
				foreach (HostStorage storage in value)
				{
					AddHostStorage(storage);
					StorageTotalInGB += storage.TotalCapacityInGB;
				}

			}
        }
        [DataMember]
        public List<Agent> Agents
        {
            get
            {
                return agents;
            }
            set
            {
                // Unlike the other lists, agents are stored by reference, and no HostID is stamped
                // on them.
                agents = value;
            }
        }
        [DataMember]
        public List<ResourcePool> ResourcePools
        {
            get { return resourcePools; }
            set
            {
                if (resourcePools == null) resourcePools = new List<ResourcePool>();
                resourcePools.Clear();
                if (value == null) return;
                foreach (ResourcePool pool in value)
                    AddResourcePool(pool);
            }
        }

        public void AddResourcePool(ResourcePool pool)
        {
            // The pool is stamped with the current ID and appended, with no check for duplicates,
            // so adding the same pool twice lists it twice.
            pool.HostID = base.ID;
            resourcePools.Add(pool);
        }

        public void AddHostNic(HostNic nic)
        {
            nic.HostID = base.ID;
            networkCards.Add(nic);
        }

        public HostNic GetHostNic(string networkName)
        {
            // The search is linear, uses ordinal and case-sensitive string equality, and returns
            // the first match.
            foreach (HostNic nic in NetworkCards)
                if (nic.NetworkName.Equals(networkName))
                    return nic;
            return null;
        }

        public HostNic AddHostNicFromNetworkName(string networkName, string uniqueID)
        {
            HostNic nic = GetHostNic(networkName);
            if (nic == null)
            {
                nic = new HostNic();
                nic.Name = nic.NetworkName = networkName;
                nic.UniqueID = uniqueID;
                AddHostNic(nic);
            }
            else
            {
                // An existing NIC keeps its Name and UniqueID, and only its HostID is restamped;
                // the uniqueID argument is used only for a new NIC.
                nic.HostID = ID;
            }
            return nic;
        }

        public ResourcePool GetResourcePool(string name)
        {
            foreach (ResourcePool pool in ResourcePools)
                if (pool.Name.Equals(name))
                    return pool;
            return null;
        }

        public ResourcePool AddResourcePoolFromName(string name, string uniqueID)
        {
            ResourcePool rp = GetResourcePool(name);
            if (rp == null)
            {
                rp = new ResourcePool();
                rp.Name = name;
                AddResourcePool(rp);
            }
            // Unlike the NIC version, both new and existing pools always take the given uniqueID
            // and this host's ID.
            rp.UniqueID = uniqueID;
            rp.HostID = ID;
            return rp;
        }

        public void AddHostStorage(HostStorage storage)
        {
            storage.HostID = base.ID;
            storages.Add(storage);
        }

        public HostStorage AddHostStorageFromName(string name, string storageUniqueId)
        {
            // A storage matches on either its path or its unique ID, and the first match wins.
            // storageUniqueId is used for matching only when it is not null, and is written to a new storage.
            HostStorage storage = storages.Where(s => s.StoragePath == name || (storageUniqueId != null && s.UniqueID == storageUniqueId)).FirstOrDefault();
            if (storage == null)
            {
                storage = new HostStorage();
                storage.Name = storage.StoragePath = name;
                storage.UniqueID = storageUniqueId;
                AddHostStorage(storage);
            }
            else
            {
                // A storage matched by unique ID after its path changed is renamed to the new
                // path, and it keeps its existing UniqueID.
                storage.Name = storage.StoragePath = name;
                storage.HostID = ID;
            }
            return storage;
        }

        #region Private

        /// <summary>
        /// These initializers give normal construction empty lists, so the Add methods can append
        /// straight away.
        /// </summary>
        private List<HostNic> networkCards = new List<HostNic>();
        private List<HostStorage> storages = new List<HostStorage>();
        private List<Agent> agents = new List<Agent>();
        private List<ResourcePool> resourcePools = new List<ResourcePool>();

        public HostFull() { }

        #endregion
    }

	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	[Serializable]
	public class Cluster : HostFull
	{
		/// <summary>
		/// Child hosts are a plain list that does not pass through the stamping Add methods, so
		/// their IDs are left untouched.
		/// </summary>
		[DataMember]
		public List<Host> Children { get; set; }
	}

	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	[Serializable]
	public class HostCapacityInfo : Host
	{
		[DataMember]
		public int NumOfVMsCreated { get; set; }
		[DataMember]
		public int NumOfVMsUnregistered { get; set; }
		[DataMember]
		public int NumOfVMsPoweredOn { get; set; }

		#region Quotas

		[DataMember]
		public int NumOfReservations { get; set; }
		[DataMember]
		public int VirtualMachineQuota { get; set; }
		[DataMember]
		public int FreeVirtualMachineQuota { get; set; }
		[DataMember]
		public int UsedVirtualMachineQuota { get; set; }
		[DataMember]
		public int PercentFreeVirtualMachineQuota { get; set; }
		[DataMember]
		public int PercentUsedVirtualMachineQuota { get; set; }

		[DataMember]
		public long ReservedMemoryMB { get; set; }
		[DataMember]
		public long UnreservedMemoryMB { get; set; }
		[DataMember]
		public long FreeMemoryMB { get; set; }
		[DataMember]
		public long UsedMemoryMB { get; set; }
		[DataMember]
		public int PercentMemoryReserved { get; set; }
		[DataMember]
		public int PercentMemoryAllocated { get; set; }
		[DataMember]
		public int PercentMemoryFree { get; set; }

		[DataMember]
		public long ReservedStorageGB { get; set; }
		[DataMember]
		public long UnreservedStorageGB { get; set; }
		[DataMember]
		public long FreeStorageGB { get; set; }
		[DataMember]
		public int PercentStorageReserved { get; set; }
		[DataMember]
		public int PercentStorageAllocated { get; set; }
		[DataMember]
		public int PercentStorageFree { get; set; }

		[DataMember]
		public decimal UsedStorageGB { get; set; }
		[DataMember]
		public int PercentStorageUsed { get; set; }
		[DataMember]
		public decimal StorageSavingsGB { get; set; }
		[DataMember]
		public int PercentageSpaceEfficiency { get; set; }
		#endregion
	}
}
