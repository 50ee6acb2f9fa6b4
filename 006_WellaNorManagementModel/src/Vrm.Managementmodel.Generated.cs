using WellaNor.Repository;

namespace WellaNor.ManagementModel
{
    #region Context
    
    /// <summary>
    /// There are no comments for ManagementModelEntities in the schema.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "5.2.0.0")]
    public class ManagementModelEntities : WellaNor.Repository.RepositoryServiceContext
    {
        /// <summary>
        /// Initialize a new ManagementModelEntities object.
        /// </summary>
        public ManagementModelEntities(System.Uri serviceRoot) : 
                base(serviceRoot)
        {
        }
        
        /// <summary>
        /// There are no comments for Hosts in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Host> Hosts
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Host>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Hosts in the schema.
        /// </summary>
        public void AddToHosts(Host value)
        {
            this.AddObject(HostsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VirtualMachineProperty> VirtualMachineProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VirtualMachineProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), VirtualMachinePropertiesEntitySetName);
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
        /// There are no comments for VirtualMachineTemplates in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VirtualMachineTemplate> VirtualMachineTemplates
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VirtualMachineTemplate>(((WellaNor.Repository.RepositoryServiceContext)(this)), VirtualMachineTemplatesEntitySetName);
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
        /// There are no comments for CostProfiles in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<CostProfile> CostProfiles
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<CostProfile>(((WellaNor.Repository.RepositoryServiceContext)(this)), CostProfilesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for CostProfiles in the schema.
        /// </summary>
        public void AddToCostProfiles(CostProfile value)
        {
            this.AddObject(CostProfilesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for GlobalProfiles in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<GlobalProfile> GlobalProfiles
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<GlobalProfile>(((WellaNor.Repository.RepositoryServiceContext)(this)), GlobalProfilesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for GlobalProfiles in the schema.
        /// </summary>
        public void AddToGlobalProfiles(GlobalProfile value)
        {
            this.AddObject(GlobalProfilesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostReservations in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostReservation> HostReservations
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostReservation>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostReservationsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostReservations in the schema.
        /// </summary>
        public void AddToHostReservations(HostReservation value)
        {
            this.AddObject(HostReservationsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PropertyGroups in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PropertyGroup> PropertyGroups
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PropertyGroup>(((WellaNor.Repository.RepositoryServiceContext)(this)), PropertyGroupsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for PropertyGroups in the schema.
        /// </summary>
        public void AddToPropertyGroups(PropertyGroup value)
        {
            this.AddObject(PropertyGroupsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ResourcePools in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ResourcePool> ResourcePools
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ResourcePool>(((WellaNor.Repository.RepositoryServiceContext)(this)), ResourcePoolsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ResourcePools in the schema.
        /// </summary>
        public void AddToResourcePools(ResourcePool value)
        {
            this.AddObject(ResourcePoolsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for UICustomizations in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<UICustomization> UICustomizations
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<UICustomization>(((WellaNor.Repository.RepositoryServiceContext)(this)), UICustomizationsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for UICustomizations in the schema.
        /// </summary>
        public void AddToUICustomizations(UICustomization value)
        {
            this.AddObject(UICustomizationsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for UserLogs in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<UserLog> UserLogs
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<UserLog>(((WellaNor.Repository.RepositoryServiceContext)(this)), UserLogsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for UserLogs in the schema.
        /// </summary>
        public void AddToUserLogs(UserLog value)
        {
            this.AddObject(UserLogsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for WorkflowInfoes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<WorkflowInfo> WorkflowInfoes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<WorkflowInfo>(((WellaNor.Repository.RepositoryServiceContext)(this)), WorkflowInfoesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for WorkflowInfoes in the schema.
        /// </summary>
        public void AddToWorkflowInfoes(WorkflowInfo value)
        {
            this.AddObject(WorkflowInfoesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for RequestAudits in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<RequestAudit> RequestAudits
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<RequestAudit>(((WellaNor.Repository.RepositoryServiceContext)(this)), RequestAuditsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for RequestAudits in the schema.
        /// </summary>
        public void AddToRequestAudits(RequestAudit value)
        {
            this.AddObject(RequestAuditsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VirtualMachines in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VirtualMachine> VirtualMachines
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VirtualMachine>(((WellaNor.Repository.RepositoryServiceContext)(this)), VirtualMachinesEntitySetName);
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
        /// There are no comments for Requests in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Request> Requests
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Request>(((WellaNor.Repository.RepositoryServiceContext)(this)), RequestsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Requests in the schema.
        /// </summary>
        public void AddToRequests(Request value)
        {
            this.AddObject(RequestsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for Announcements in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Announcement> Announcements
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Announcement>(((WellaNor.Repository.RepositoryServiceContext)(this)), AnnouncementsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Announcements in the schema.
        /// </summary>
        public void AddToAnnouncements(Announcement value)
        {
            this.AddObject(AnnouncementsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostReservationPolicies in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostReservationPolicy> HostReservationPolicies
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostReservationPolicy>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostReservationPoliciesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostReservationPolicies in the schema.
        /// </summary>
        public void AddToHostReservationPolicies(HostReservationPolicy value)
        {
            this.AddObject(HostReservationPoliciesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ProvisioningGroups in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ProvisioningGroup> ProvisioningGroups
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ProvisioningGroup>(((WellaNor.Repository.RepositoryServiceContext)(this)), ProvisioningGroupsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ProvisioningGroups in the schema.
        /// </summary>
        public void AddToProvisioningGroups(ProvisioningGroup value)
        {
            this.AddObject(ProvisioningGroupsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VMPerformances in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VMPerformance> VMPerformances
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VMPerformance>(((WellaNor.Repository.RepositoryServiceContext)(this)), VMPerformancesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VMPerformances in the schema.
        /// </summary>
        public void AddToVMPerformances(VMPerformance value)
        {
            this.AddObject(VMPerformancesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for Agent in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Agent> Agent
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Agent>(((WellaNor.Repository.RepositoryServiceContext)(this)), AgentEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Agent in the schema.
        /// </summary>
        public void AddToAgent(Agent value)
        {
            this.AddObject(AgentEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for AgentCapabilities in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<AgentCapability> AgentCapabilities
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<AgentCapability>(((WellaNor.Repository.RepositoryServiceContext)(this)), AgentCapabilitiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for AgentCapabilities in the schema.
        /// </summary>
        public void AddToAgentCapabilities(AgentCapability value)
        {
            this.AddObject(AgentCapabilitiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PropertySetXml in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PropertySetXml> PropertySetXml
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PropertySetXml>(((WellaNor.Repository.RepositoryServiceContext)(this)), PropertySetXmlEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for PropertySetXml in the schema.
        /// </summary>
        public void AddToPropertySetXml(PropertySetXml value)
        {
            this.AddObject(PropertySetXmlEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for Storage in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Storage> Storage
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Storage>(((WellaNor.Repository.RepositoryServiceContext)(this)), StorageEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Storage in the schema.
        /// </summary>
        public void AddToStorage(Storage value)
        {
            this.AddObject(StorageEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostToStorage in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostToStorage> HostToStorage
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostToStorage>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostToStorageEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostToStorage in the schema.
        /// </summary>
        public void AddToHostToStorage(HostToStorage value)
        {
            this.AddObject(HostToStorageEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostNamePrefixes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostNamePrefix> HostNamePrefixes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostNamePrefix>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostNamePrefixesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostNamePrefixes in the schema.
        /// </summary>
        public void AddToHostNamePrefixes(HostNamePrefix value)
        {
            this.AddObject(HostNamePrefixesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for AppAppearances in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<AppAppearance> AppAppearances
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<AppAppearance>(((WellaNor.Repository.RepositoryServiceContext)(this)), AppAppearancesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for AppAppearances in the schema.
        /// </summary>
        public void AddToAppAppearances(AppAppearance value)
        {
            this.AddObject(AppAppearancesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ConnectionCredentials in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ConnectionCredential> ConnectionCredentials
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ConnectionCredential>(((WellaNor.Repository.RepositoryServiceContext)(this)), ConnectionCredentialsEntitySetName);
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
        /// There are no comments for HostReservationToStorages in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostReservationToStorage> HostReservationToStorages
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostReservationToStorage>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostReservationToStoragesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostReservationToStorages in the schema.
        /// </summary>
        public void AddToHostReservationToStorages(HostReservationToStorage value)
        {
            this.AddObject(HostReservationToStoragesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ApprovalPolicies in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ApprovalPolicy> ApprovalPolicies
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ApprovalPolicy>(((WellaNor.Repository.RepositoryServiceContext)(this)), ApprovalPoliciesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ApprovalPolicies in the schema.
        /// </summary>
        public void AddToApprovalPolicies(ApprovalPolicy value)
        {
            this.AddObject(ApprovalPoliciesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ManagementEndpoints in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ManagementEndpoint> ManagementEndpoints
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ManagementEndpoint>(((WellaNor.Repository.RepositoryServiceContext)(this)), ManagementEndpointsEntitySetName);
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
        /// There are no comments for PhysicalMachines in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PhysicalMachine> PhysicalMachines
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PhysicalMachine>(((WellaNor.Repository.RepositoryServiceContext)(this)), PhysicalMachinesEntitySetName);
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
        /// There are no comments for Users in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<User> Users
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<User>(((WellaNor.Repository.RepositoryServiceContext)(this)), UsersEntitySetName);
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
        /// There are no comments for StaticIPv4Addresses in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StaticIPv4Address> StaticIPv4Addresses
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StaticIPv4Address>(((WellaNor.Repository.RepositoryServiceContext)(this)), StaticIPv4AddressesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StaticIPv4Addresses in the schema.
        /// </summary>
        public void AddToStaticIPv4Addresses(StaticIPv4Address value)
        {
            this.AddObject(StaticIPv4AddressesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StaticIPv4NetworkProfiles in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StaticIPv4NetworkProfile> StaticIPv4NetworkProfiles
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StaticIPv4NetworkProfile>(((WellaNor.Repository.RepositoryServiceContext)(this)), StaticIPv4NetworkProfilesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StaticIPv4NetworkProfiles in the schema.
        /// </summary>
        public void AddToStaticIPv4NetworkProfiles(StaticIPv4NetworkProfile value)
        {
            this.AddObject(StaticIPv4NetworkProfilesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StaticIPv4Ranges in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StaticIPv4Range> StaticIPv4Ranges
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StaticIPv4Range>(((WellaNor.Repository.RepositoryServiceContext)(this)), StaticIPv4RangesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StaticIPv4Ranges in the schema.
        /// </summary>
        public void AddToStaticIPv4Ranges(StaticIPv4Range value)
        {
            this.AddObject(StaticIPv4RangesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ManagementEndpointProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ManagementEndpointProperty> ManagementEndpointProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ManagementEndpointProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), ManagementEndpointPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ManagementEndpointProperties in the schema.
        /// </summary>
        public void AddToManagementEndpointProperties(ManagementEndpointProperty value)
        {
            this.AddObject(ManagementEndpointPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PhysicalMachineProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PhysicalMachineProperty> PhysicalMachineProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PhysicalMachineProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), PhysicalMachinePropertiesEntitySetName);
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
        /// There are no comments for DataCollectionStatuses in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<DataCollectionStatus> DataCollectionStatuses
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<DataCollectionStatus>(((WellaNor.Repository.RepositoryServiceContext)(this)), DataCollectionStatusesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for DataCollectionStatuses in the schema.
        /// </summary>
        public void AddToDataCollectionStatuses(DataCollectionStatus value)
        {
            this.AddObject(DataCollectionStatusesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for FilterSpecGroups in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<FilterSpecGroup> FilterSpecGroups
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<FilterSpecGroup>(((WellaNor.Repository.RepositoryServiceContext)(this)), FilterSpecGroupsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for FilterSpecGroups in the schema.
        /// </summary>
        public void AddToFilterSpecGroups(FilterSpecGroup value)
        {
            this.AddObject(FilterSpecGroupsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for FilterSpecs in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<FilterSpec> FilterSpecs
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<FilterSpec>(((WellaNor.Repository.RepositoryServiceContext)(this)), FilterSpecsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for FilterSpecs in the schema.
        /// </summary>
        public void AddToFilterSpecs(FilterSpec value)
        {
            this.AddObject(FilterSpecsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ChangeStateRequests in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ChangeStateRequest> ChangeStateRequests
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ChangeStateRequest>(((WellaNor.Repository.RepositoryServiceContext)(this)), ChangeStateRequestsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ChangeStateRequests in the schema.
        /// </summary>
        public void AddToChangeStateRequests(ChangeStateRequest value)
        {
            this.AddObject(ChangeStateRequestsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for WorkItem in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<WorkItem> WorkItem
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<WorkItem>(((WellaNor.Repository.RepositoryServiceContext)(this)), WorkItemEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for WorkItem in the schema.
        /// </summary>
        public void AddToWorkItem(WorkItem value)
        {
            this.AddObject(WorkItemEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostNics in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostNic> HostNics
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostNic>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostNicsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostNics in the schema.
        /// </summary>
        public void AddToHostNics(HostNic value)
        {
            this.AddObject(HostNicsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VMDiskHardwares in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VMDiskHardware> VMDiskHardwares
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VMDiskHardware>(((WellaNor.Repository.RepositoryServiceContext)(this)), VMDiskHardwaresEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VMDiskHardwares in the schema.
        /// </summary>
        public void AddToVMDiskHardwares(VMDiskHardware value)
        {
            this.AddObject(VMDiskHardwaresEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for EnterpriseAdminGroups in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<EnterpriseAdminGroup> EnterpriseAdminGroups
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<EnterpriseAdminGroup>(((WellaNor.Repository.RepositoryServiceContext)(this)), EnterpriseAdminGroupsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for EnterpriseAdminGroups in the schema.
        /// </summary>
        public void AddToEnterpriseAdminGroups(EnterpriseAdminGroup value)
        {
            this.AddObject(EnterpriseAdminGroupsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VMToNetwork in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VMToNetwork> VMToNetwork
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VMToNetwork>(((WellaNor.Repository.RepositoryServiceContext)(this)), VMToNetworkEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VMToNetwork in the schema.
        /// </summary>
        public void AddToVMToNetwork(VMToNetwork value)
        {
            this.AddObject(VMToNetworkEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for UserFilters in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<UserFilter> UserFilters
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<UserFilter>(((WellaNor.Repository.RepositoryServiceContext)(this)), UserFiltersEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for UserFilters in the schema.
        /// </summary>
        public void AddToUserFilters(UserFilter value)
        {
            this.AddObject(UserFiltersEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for UserFilterExclusions in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<UserFilterExclusion> UserFilterExclusions
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<UserFilterExclusion>(((WellaNor.Repository.RepositoryServiceContext)(this)), UserFilterExclusionsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for UserFilterExclusions in the schema.
        /// </summary>
        public void AddToUserFilterExclusions(UserFilterExclusion value)
        {
            this.AddObject(UserFilterExclusionsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for WorkflowStateEvents in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<WorkflowStateEvent> WorkflowStateEvents
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<WorkflowStateEvent>(((WellaNor.Repository.RepositoryServiceContext)(this)), WorkflowStateEventsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for WorkflowStateEvents in the schema.
        /// </summary>
        public void AddToWorkflowStateEvents(WorkflowStateEvent value)
        {
            this.AddObject(WorkflowStateEventsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for GlobalProfileProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<GlobalProfileProperty> GlobalProfileProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<GlobalProfileProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), GlobalProfilePropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for GlobalProfileProperties in the schema.
        /// </summary>
        public void AddToGlobalProfileProperties(GlobalProfileProperty value)
        {
            this.AddObject(GlobalProfilePropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostProperty> HostProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostProperties in the schema.
        /// </summary>
        public void AddToHostProperties(HostProperty value)
        {
            this.AddObject(HostPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostReservationProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostReservationProperty> HostReservationProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostReservationProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostReservationPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostReservationProperties in the schema.
        /// </summary>
        public void AddToHostReservationProperties(HostReservationProperty value)
        {
            this.AddObject(HostReservationPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ProvisioningGroupProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ProvisioningGroupProperty> ProvisioningGroupProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ProvisioningGroupProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), ProvisioningGroupPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ProvisioningGroupProperties in the schema.
        /// </summary>
        public void AddToProvisioningGroupProperties(ProvisioningGroupProperty value)
        {
            this.AddObject(ProvisioningGroupPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for RequestProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<RequestProperty> RequestProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<RequestProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), RequestPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for RequestProperties in the schema.
        /// </summary>
        public void AddToRequestProperties(RequestProperty value)
        {
            this.AddObject(RequestPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineTemplateProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VirtualMachineTemplateProperty> VirtualMachineTemplateProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VirtualMachineTemplateProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), VirtualMachineTemplatePropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineTemplateProperties in the schema.
        /// </summary>
        public void AddToVirtualMachineTemplateProperties(VirtualMachineTemplateProperty value)
        {
            this.AddObject(VirtualMachineTemplatePropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for MachineOperations in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<MachineOperation> MachineOperations
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<MachineOperation>(((WellaNor.Repository.RepositoryServiceContext)(this)), MachineOperationsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for MachineOperations in the schema.
        /// </summary>
        public void AddToMachineOperations(MachineOperation value)
        {
            this.AddObject(MachineOperationsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for WorkflowOperationArguments in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<WorkflowOperationArgument> WorkflowOperationArguments
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<WorkflowOperationArgument>(((WellaNor.Repository.RepositoryServiceContext)(this)), WorkflowOperationArgumentsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for WorkflowOperationArguments in the schema.
        /// </summary>
        public void AddToWorkflowOperationArguments(WorkflowOperationArgument value)
        {
            this.AddObject(WorkflowOperationArgumentsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for WorkflowOperations in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<WorkflowOperation> WorkflowOperations
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<WorkflowOperation>(((WellaNor.Repository.RepositoryServiceContext)(this)), WorkflowOperationsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for WorkflowOperations in the schema.
        /// </summary>
        public void AddToWorkflowOperations(WorkflowOperation value)
        {
            this.AddObject(WorkflowOperationsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for EmailProfiles in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<EmailProfile> EmailProfiles
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<EmailProfile>(((WellaNor.Repository.RepositoryServiceContext)(this)), EmailProfilesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for EmailProfiles in the schema.
        /// </summary>
        public void AddToEmailProfiles(EmailProfile value)
        {
            this.AddObject(EmailProfilesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineHistories in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VirtualMachineHistory> VirtualMachineHistories
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VirtualMachineHistory>(((WellaNor.Repository.RepositoryServiceContext)(this)), VirtualMachineHistoriesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineHistories in the schema.
        /// </summary>
        public void AddToVirtualMachineHistories(VirtualMachineHistory value)
        {
            this.AddObject(VirtualMachineHistoriesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostNicToReservations in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostNicToReservation> HostNicToReservations
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostNicToReservation>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostNicToReservationsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostNicToReservations in the schema.
        /// </summary>
        public void AddToHostNicToReservations(HostNicToReservation value)
        {
            this.AddObject(HostNicToReservationsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PhysicalControllers in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PhysicalController> PhysicalControllers
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PhysicalController>(((WellaNor.Repository.RepositoryServiceContext)(this)), PhysicalControllersEntitySetName);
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
        /// There are no comments for PhysicalNetworks in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PhysicalNetwork> PhysicalNetworks
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PhysicalNetwork>(((WellaNor.Repository.RepositoryServiceContext)(this)), PhysicalNetworksEntitySetName);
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
        /// There are no comments for PhysicalStorages in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PhysicalStorage> PhysicalStorages
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PhysicalStorage>(((WellaNor.Repository.RepositoryServiceContext)(this)), PhysicalStoragesEntitySetName);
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
        /// There are no comments for VirtualMachineHistoryProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VirtualMachineHistoryProperty> VirtualMachineHistoryProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VirtualMachineHistoryProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), VirtualMachineHistoryPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineHistoryProperties in the schema.
        /// </summary>
        public void AddToVirtualMachineHistoryProperties(VirtualMachineHistoryProperty value)
        {
            this.AddObject(VirtualMachineHistoryPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StorageCostProfiles in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StorageCostProfile> StorageCostProfiles
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StorageCostProfile>(((WellaNor.Repository.RepositoryServiceContext)(this)), StorageCostProfilesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StorageCostProfiles in the schema.
        /// </summary>
        public void AddToStorageCostProfiles(StorageCostProfile value)
        {
            this.AddObject(StorageCostProfilesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for Files in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<@File> Files
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<@File>(((WellaNor.Repository.RepositoryServiceContext)(this)), FilesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Files in the schema.
        /// </summary>
        public void AddToFiles(@File value)
        {
            this.AddObject(FilesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineExts in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VirtualMachineExt> VirtualMachineExts
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VirtualMachineExt>(((WellaNor.Repository.RepositoryServiceContext)(this)), VirtualMachineExtsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VirtualMachineExts in the schema.
        /// </summary>
        public void AddToVirtualMachineExts(VirtualMachineExt value)
        {
            this.AddObject(VirtualMachineExtsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for MachineStateHistories in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<MachineStateHistory> MachineStateHistories
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<MachineStateHistory>(((WellaNor.Repository.RepositoryServiceContext)(this)), MachineStateHistoriesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for MachineStateHistories in the schema.
        /// </summary>
        public void AddToMachineStateHistories(MachineStateHistory value)
        {
            this.AddObject(MachineStateHistoriesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for MachineUsageHistories in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<MachineUsageHistory> MachineUsageHistories
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<MachineUsageHistory>(((WellaNor.Repository.RepositoryServiceContext)(this)), MachineUsageHistoriesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for MachineUsageHistories in the schema.
        /// </summary>
        public void AddToMachineUsageHistories(MachineUsageHistory value)
        {
            this.AddObject(MachineUsageHistoriesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for MachineUsageByStates in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<MachineUsageByState> MachineUsageByStates
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<MachineUsageByState>(((WellaNor.Repository.RepositoryServiceContext)(this)), MachineUsageByStatesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for MachineUsageByStates in the schema.
        /// </summary>
        public void AddToMachineUsageByStates(MachineUsageByState value)
        {
            this.AddObject(MachineUsageByStatesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostDiscoveries in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostDiscovery> HostDiscoveries
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostDiscovery>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostDiscoveriesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostDiscoveries in the schema.
        /// </summary>
        public void AddToHostDiscoveries(HostDiscovery value)
        {
            this.AddObject(HostDiscoveriesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostReservationStats in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostReservationStats> HostReservationStats
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostReservationStats>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostReservationStatsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostReservationStats in the schema.
        /// </summary>
        public void AddToHostReservationStats(HostReservationStats value)
        {
            this.AddObject(HostReservationStatsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostReservationToStorageStats in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostReservationToStorageStats> HostReservationToStorageStats
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostReservationToStorageStats>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostReservationToStorageStatsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostReservationToStorageStats in the schema.
        /// </summary>
        public void AddToHostReservationToStorageStats(HostReservationToStorageStats value)
        {
            this.AddObject(HostReservationToStorageStatsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for InterfaceTypes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<InterfaceType> InterfaceTypes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<InterfaceType>(((WellaNor.Repository.RepositoryServiceContext)(this)), InterfaceTypesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for InterfaceTypes in the schema.
        /// </summary>
        public void AddToInterfaceTypes(InterfaceType value)
        {
            this.AddObject(InterfaceTypesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for VMSnapshots in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<VMSnapshot> VMSnapshots
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<VMSnapshot>(((WellaNor.Repository.RepositoryServiceContext)(this)), VMSnapshotsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for VMSnapshots in the schema.
        /// </summary>
        public void AddToVMSnapshots(VMSnapshot value)
        {
            this.AddObject(VMSnapshotsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for AlertEmailAddresses in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<AlertEmailAddress> AlertEmailAddresses
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<AlertEmailAddress>(((WellaNor.Repository.RepositoryServiceContext)(this)), AlertEmailAddressesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for AlertEmailAddresses in the schema.
        /// </summary>
        public void AddToAlertEmailAddresses(AlertEmailAddress value)
        {
            this.AddObject(AlertEmailAddressesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for AlertItems in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<AlertItem> AlertItems
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<AlertItem>(((WellaNor.Repository.RepositoryServiceContext)(this)), AlertItemsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for AlertItems in the schema.
        /// </summary>
        public void AddToAlertItems(AlertItem value)
        {
            this.AddObject(AlertItemsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for Alerts in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Alert> Alerts
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Alert>(((WellaNor.Repository.RepositoryServiceContext)(this)), AlertsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Alerts in the schema.
        /// </summary>
        public void AddToAlerts(Alert value)
        {
            this.AddObject(AlertsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostStorageReservationPolicies in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostStorageReservationPolicy> HostStorageReservationPolicies
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostStorageReservationPolicy>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostStorageReservationPoliciesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostStorageReservationPolicies in the schema.
        /// </summary>
        public void AddToHostStorageReservationPolicies(HostStorageReservationPolicy value)
        {
            this.AddObject(HostStorageReservationPoliciesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ControlInstances in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ControlInstance> ControlInstances
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ControlInstance>(((WellaNor.Repository.RepositoryServiceContext)(this)), ControlInstancesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ControlInstances in the schema.
        /// </summary>
        public void AddToControlInstances(ControlInstance value)
        {
            this.AddObject(ControlInstancesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ControlLayouts in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ControlLayout> ControlLayouts
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ControlLayout>(((WellaNor.Repository.RepositoryServiceContext)(this)), ControlLayoutsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ControlLayouts in the schema.
        /// </summary>
        public void AddToControlLayouts(ControlLayout value)
        {
            this.AddObject(ControlLayoutsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ControlTypes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ControlType> ControlTypes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ControlType>(((WellaNor.Repository.RepositoryServiceContext)(this)), ControlTypesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ControlTypes in the schema.
        /// </summary>
        public void AddToControlTypes(ControlType value)
        {
            this.AddObject(ControlTypesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PropertyAttributes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PropertyAttribute> PropertyAttributes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PropertyAttribute>(((WellaNor.Repository.RepositoryServiceContext)(this)), PropertyAttributesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for PropertyAttributes in the schema.
        /// </summary>
        public void AddToPropertyAttributes(PropertyAttribute value)
        {
            this.AddObject(PropertyAttributesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PropertyAttributeTypes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PropertyAttributeType> PropertyAttributeTypes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PropertyAttributeType>(((WellaNor.Repository.RepositoryServiceContext)(this)), PropertyAttributeTypesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for PropertyAttributeTypes in the schema.
        /// </summary>
        public void AddToPropertyAttributeTypes(PropertyAttributeType value)
        {
            this.AddObject(PropertyAttributeTypesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PropertyDefinitions in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PropertyDefinition> PropertyDefinitions
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PropertyDefinition>(((WellaNor.Repository.RepositoryServiceContext)(this)), PropertyDefinitionsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for PropertyDefinitions in the schema.
        /// </summary>
        public void AddToPropertyDefinitions(PropertyDefinition value)
        {
            this.AddObject(PropertyDefinitionsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PropertyDefinitionSets in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PropertyDefinitionSet> PropertyDefinitionSets
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PropertyDefinitionSet>(((WellaNor.Repository.RepositoryServiceContext)(this)), PropertyDefinitionSetsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for PropertyDefinitionSets in the schema.
        /// </summary>
        public void AddToPropertyDefinitionSets(PropertyDefinitionSet value)
        {
            this.AddObject(PropertyDefinitionSetsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for PropertyValues in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<PropertyValue> PropertyValues
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<PropertyValue>(((WellaNor.Repository.RepositoryServiceContext)(this)), PropertyValuesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for PropertyValues in the schema.
        /// </summary>
        public void AddToPropertyValues(PropertyValue value)
        {
            this.AddObject(PropertyValuesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StateOperationDefinitions in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StateOperationDefinition> StateOperationDefinitions
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StateOperationDefinition>(((WellaNor.Repository.RepositoryServiceContext)(this)), StateOperationDefinitionsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StateOperationDefinitions in the schema.
        /// </summary>
        public void AddToStateOperationDefinitions(StateOperationDefinition value)
        {
            this.AddObject(StateOperationDefinitionsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StateOperations in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StateOperation> StateOperations
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StateOperation>(((WellaNor.Repository.RepositoryServiceContext)(this)), StateOperationsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StateOperations in the schema.
        /// </summary>
        public void AddToStateOperations(StateOperation value)
        {
            this.AddObject(StateOperationsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StateOperationExecutionStates in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StateOperationExecutionState> StateOperationExecutionStates
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StateOperationExecutionState>(((WellaNor.Repository.RepositoryServiceContext)(this)), StateOperationExecutionStatesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StateOperationExecutionStates in the schema.
        /// </summary>
        public void AddToStateOperationExecutionStates(StateOperationExecutionState value)
        {
            this.AddObject(StateOperationExecutionStatesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StateOperationDefinitionProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StateOperationDefinitionProperty> StateOperationDefinitionProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StateOperationDefinitionProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), StateOperationDefinitionPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StateOperationDefinitionProperties in the schema.
        /// </summary>
        public void AddToStateOperationDefinitionProperties(StateOperationDefinitionProperty value)
        {
            this.AddObject(StateOperationDefinitionPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for StateOperationProperties in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<StateOperationProperty> StateOperationProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<StateOperationProperty>(((WellaNor.Repository.RepositoryServiceContext)(this)), StateOperationPropertiesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for StateOperationProperties in the schema.
        /// </summary>
        public void AddToStateOperationProperties(StateOperationProperty value)
        {
            this.AddObject(StateOperationPropertiesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ApprovalDefinitions in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ApprovalDefinition> ApprovalDefinitions
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ApprovalDefinition>(((WellaNor.Repository.RepositoryServiceContext)(this)), ApprovalDefinitionsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ApprovalDefinitions in the schema.
        /// </summary>
        public void AddToApprovalDefinitions(ApprovalDefinition value)
        {
            this.AddObject(ApprovalDefinitionsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ApprovalInstanceItems in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ApprovalInstanceItem> ApprovalInstanceItems
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ApprovalInstanceItem>(((WellaNor.Repository.RepositoryServiceContext)(this)), ApprovalInstanceItemsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ApprovalInstanceItems in the schema.
        /// </summary>
        public void AddToApprovalInstanceItems(ApprovalInstanceItem value)
        {
            this.AddObject(ApprovalInstanceItemsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for ApprovalInstances in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ApprovalInstance> ApprovalInstances
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ApprovalInstance>(((WellaNor.Repository.RepositoryServiceContext)(this)), ApprovalInstancesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for ApprovalInstances in the schema.
        /// </summary>
        public void AddToApprovalInstances(ApprovalInstance value)
        {
            this.AddObject(ApprovalInstancesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for AppServiceComponents in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<AppServiceComponent> AppServiceComponents
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<AppServiceComponent>(((WellaNor.Repository.RepositoryServiceContext)(this)), AppServiceComponentsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for AppServiceComponents in the schema.
        /// </summary>
        public void AddToAppServiceComponents(AppServiceComponent value)
        {
            this.AddObject(AppServiceComponentsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for AppServiceComponentTemplates in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<AppServiceComponentTemplate> AppServiceComponentTemplates
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<AppServiceComponentTemplate>(((WellaNor.Repository.RepositoryServiceContext)(this)), AppServiceComponentTemplatesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for AppServiceComponentTemplates in the schema.
        /// </summary>
        public void AddToAppServiceComponentTemplates(AppServiceComponentTemplate value)
        {
            this.AddObject(AppServiceComponentTemplatesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for AppServiceTemplates in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<AppServiceTemplate> AppServiceTemplates
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<AppServiceTemplate>(((WellaNor.Repository.RepositoryServiceContext)(this)), AppServiceTemplatesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for AppServiceTemplates in the schema.
        /// </summary>
        public void AddToAppServiceTemplates(AppServiceTemplate value)
        {
            this.AddObject(AppServiceTemplatesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for DisplayIcons in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<DisplayIcon> DisplayIcons
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<DisplayIcon>(((WellaNor.Repository.RepositoryServiceContext)(this)), DisplayIconsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for DisplayIcons in the schema.
        /// </summary>
        public void AddToDisplayIcons(DisplayIcon value)
        {
            this.AddObject(DisplayIconsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for MachineCostViews in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<MachineCostView> MachineCostViews
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<MachineCostView>(((WellaNor.Repository.RepositoryServiceContext)(this)), MachineCostViewsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for MachineCostViews in the schema.
        /// </summary>
        public void AddToMachineCostViews(MachineCostView value)
        {
            this.AddObject(MachineCostViewsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for LicenseKeys in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<LicenseKey> LicenseKeys
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<LicenseKey>(((WellaNor.Repository.RepositoryServiceContext)(this)), LicenseKeysEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for LicenseKeys in the schema.
        /// </summary>
        public void AddToLicenseKeys(LicenseKey value)
        {
            this.AddObject(LicenseKeysEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for EndpointUsageHistory in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<EndpointUsageHistory> EndpointUsageHistory
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<EndpointUsageHistory>(((WellaNor.Repository.RepositoryServiceContext)(this)), EndpointUsageHistoryEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for EndpointUsageHistory in the schema.
        /// </summary>
        public void AddToEndpointUsageHistory(EndpointUsageHistory value)
        {
            this.AddObject(EndpointUsageHistoryEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for WorkflowMaps in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<WorkflowMap> WorkflowMaps
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<WorkflowMap>(((WellaNor.Repository.RepositoryServiceContext)(this)), WorkflowMapsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for WorkflowMaps in the schema.
        /// </summary>
        public void AddToWorkflowMaps(WorkflowMap value)
        {
            this.AddObject(WorkflowMapsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostExts in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostExt> HostExts
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostExt>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostExtsEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostExts in the schema.
        /// </summary>
        public void AddToHostExts(HostExt value)
        {
            this.AddObject(HostExtsEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for HostToIsoes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<HostToIso> HostToIsoes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<HostToIso>(((WellaNor.Repository.RepositoryServiceContext)(this)), HostToIsoesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for HostToIsoes in the schema.
        /// </summary>
        public void AddToHostToIsoes(HostToIso value)
        {
            this.AddObject(HostToIsoesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for Isoes in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Iso> Isoes
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Iso>(((WellaNor.Repository.RepositoryServiceContext)(this)), IsoesEntitySetName);
            }
        }
        
        /// <summary>
        /// There are no comments for Isoes in the schema.
        /// </summary>
        public void AddToIsoes(Iso value)
        {
            this.AddObject(IsoesEntitySetName, value);
        }
        
        /// <summary>
        /// There are no comments for GenerateMachineName in the schema.
        /// </summary>
        public string GenerateMachineName(WellaNor.ManagementModel.Common.Requests.MachineNameRequest machineNameRequest)
        {
            return this.ExecuteInvoke<WellaNor.ManagementModel.Common.Requests.MachineNameRequest, string>(new System.Uri(@"/GenerateMachineName", System.UriKind.Relative), machineNameRequest);
        }
        
        /// <summary>
        /// There are no comments for CheckLicenseQuotaRequest in the schema.
        /// </summary>
        public bool CheckLicenseQuotaRequest(byte templateType)
        {
            return this.ExecuteInvoke<byte, bool>(new System.Uri(@"/CheckLicenseQuotaRequest", System.UriKind.Relative), templateType);
        }
        
        /// <summary>
        /// There are no comments for ValidateLicenseKeyRequest in the schema.
        /// </summary>
        public LicenseKey ValidateLicenseKeyRequest(LicenseKey serialNumber)
        {
            return this.ExecuteInvoke<LicenseKey>(new System.Uri(@"/ValidateLicenseKeyRequest", System.UriKind.Relative), serialNumber);
        }
        
        /// <summary>
        /// There are no comments for CheckTemplateIsLicensedRequest in the schema.
        /// </summary>
        public bool CheckTemplateIsLicensedRequest(System.Guid templateId)
        {
            return this.ExecuteInvoke<System.Guid, bool>(new System.Uri(@"/CheckTemplateIsLicensedRequest", System.UriKind.Relative), templateId);
        }
        
        /// <summary>
        /// There are no comments for AddMultipleLicenseKeyRequest in the schema.
        /// </summary>
        public string AddMultipleLicenseKeyRequest(string serialNumbers)
        {
            return this.ExecuteInvoke<string>(new System.Uri(@"/AddMultipleLicenseKeyRequest", System.UriKind.Relative), serialNumbers);
        }
        
        /// <summary>
        /// There are no comments for AllocateReservationRequest in the schema.
        /// </summary>
        public WellaNor.ManagementModel.Common.Requests.AllocateRequest AllocateReservationRequest(WellaNor.ManagementModel.Common.Requests.AllocateRequest allocationRequest)
        {
            return this.ExecuteInvoke<WellaNor.ManagementModel.Common.Requests.AllocateRequest>(new System.Uri(@"/AllocateReservationRequest", System.UriKind.Relative), allocationRequest);
        }
        
        /// <summary>
        /// There are no comments for SubmitVirtualMachineRequest in the schema.
        /// </summary>
        public System.Guid SubmitVirtualMachineRequest(
                    System.Guid templateId, 
                    System.Guid groupId, 
                    string requestingUser, 
                    string owner, 
                    string reason, 
                    System.Collections.Generic.IEnumerable<WellaNor.ManagementModel.Common.Shim.NameValue> properties)
        {
            WellaNor.ManagementModel.Common.Requests.MachineRequest request = new WellaNor.ManagementModel.Common.Requests.MachineRequest();
            request.TemplateId = templateId;
            request.GroupId = groupId;
            request.RequestingUser = requestingUser;
            request.Owner = owner;
            request.Reason = reason;
            request.Properties = System.Linq.Enumerable.ToList(properties);
            return SubmitVirtualMachineRequest(request);
        }
        
        /// <summary>
        /// There are no comments for SubmitVirtualMachineRequest in the schema.
        /// </summary>
        public System.Guid SubmitVirtualMachineRequest(WellaNor.ManagementModel.Common.Requests.MachineRequest request)
        {
            return this.ExecuteInvoke<WellaNor.ManagementModel.Common.Requests.MachineRequest, System.Guid>(new System.Uri(@"/SubmitVirtualMachineRequest", System.UriKind.Relative), request);
        }
    
        /// <summary>
        /// Application, task and entity set name constants.
        /// </summary>
        public const string ManagementModelEntitiesApplicationName = "VMPS";
        public const string AccessUITaskName = "Access UI";
        public const string AccessManagerServiceWorkflowMetadataTaskName = "Access ManagerService Workflow Metadata";
        public const string ManageFilesTaskName = "Manage Files";
        public const string ManageMachineMenuOperationsTaskName = "Manage Machine Menu Operations";
        public const string RequestNewVirtualMachineTaskName = "Request New Virtual Machine";
        public const string RequestNewSecuredVirtualMachineTaskName = "Request New Secured Virtual Machine";
        public const string EnumerateRequestsTaskName = "Enumerate Requests";
        public const string ManageVirtualMachineTaskName = "Manage Virtual Machine";
        public const string FinalizeVirtualMachineTaskName = "Finalize Virtual Machine";
        public const string ObtainSecurityInfoTaskName = "Obtain Security Info";
        public const string VRMUserCustomEventTaskName = "VRM User Custom Event";
        public const string OperateOnBehalfOfUserTaskName = "Operate On Behalf Of User";
        public const string ViewReportsTaskName = "View Reports";
        public const string VRMSupportCustomEventTaskName = "VRM Support Custom Event";
        public const string EnumerateAllTemplatesTaskName = "Enumerate All Templates";
        public const string ChangeMachineLeaseTaskName = "Change Machine Lease";
        public const string ManageTemplatesTaskName = "Manage Templates";
        public const string ManageGlobalTemplatesTaskName = "Manage Global Templates";
        public const string ViewApprovalPolicyTaskName = "View ApprovalPolicy";
        public const string ManageAnyGroupVirtualMachineTaskName = "Manage Any Group Virtual Machine";
        public const string RequestAuthorizedVirtualMachineTaskName = "Request Authorized Virtual Machine";
        public const string SearchVirtualMachinesTaskName = "Search Virtual Machines";
        public const string EnumerateGroupsTaskName = "Enumerate Groups";
        public const string EnumerateGroupRequestsTaskName = "Enumerate Group Requests";
        public const string GroupAdministratorCustomEventTaskName = "Group Administrator Custom Event";
        public const string EnterpriseAdministrationTaskName = "Enterprise Administration";
        public const string FinalizeEnterpriseVirtualMachineTaskName = "Finalize Enterprise Virtual Machine";
        public const string ManageApprovalPolicyTaskName = "Manage ApprovalPolicy";
        public const string ManageEnterpriseVirtualMachinesTaskName = "Manage Enterprise Virtual Machines";
        public const string ManageGroupsTaskName = "Manage Groups";
        public const string ManageHostsTaskName = "Manage Hosts";
        public const string ManageProfilesTaskName = "Manage Profiles";
        public const string ManageVirtualReservationsTaskName = "Manage Virtual Reservations";
        public const string RegisterVirtualMachineTaskName = "Register Virtual Machine";
        public const string RequestLeaseExtensionTaskName = "Request Lease Extension";
        public const string EnterpriseAdministratorCustomEventTaskName = "Enterprise Administrator Custom Event";
        public const string CustomizeApplicationTaskName = "Customize Application";
        public const string ManageEnterpriseAdminsTaskName = "Manage Enterprise Admins";
        public const string ManageEndpointsTaskName = "Manage Endpoints";
        public const string ViewUserRightsTaskName = "View User Rights";
        public const string VRMAdministratorCustomEventTaskName = "VRM Administrator Custom Event";
        public const string AccessControlTaskName = "Access Control";
        public const string ManageApprovalsTaskName = "Manage Approvals";
        public const string HostServicingTaskName = "Host Servicing";
        public const string ManagePropertyDefinitionsTaskName = "Manage PropertyDefinitions";
        public const string AccessPropertyDefinitionsTaskName = "Access PropertyDefinitions";
        public const string FullAccessToModelTaskName = "Full Access To Model";
        public const string HostsEntitySetName = "Hosts";
        public const string VirtualMachinePropertiesEntitySetName = "VirtualMachineProperties";
        public const string VirtualMachineTemplatesEntitySetName = "VirtualMachineTemplates";
        public const string CostProfilesEntitySetName = "CostProfiles";
        public const string GlobalProfilesEntitySetName = "GlobalProfiles";
        public const string HostReservationsEntitySetName = "HostReservations";
        public const string PropertyGroupsEntitySetName = "PropertyGroups";
        public const string ResourcePoolsEntitySetName = "ResourcePools";
        public const string UICustomizationsEntitySetName = "UICustomizations";
        public const string UserLogsEntitySetName = "UserLogs";
        public const string WorkflowInfoesEntitySetName = "WorkflowInfoes";
        public const string RequestAuditsEntitySetName = "RequestAudits";
        public const string VirtualMachinesEntitySetName = "VirtualMachines";
        public const string RequestsEntitySetName = "Requests";
        public const string AnnouncementsEntitySetName = "Announcements";
        public const string HostReservationPoliciesEntitySetName = "HostReservationPolicies";
        public const string ProvisioningGroupsEntitySetName = "ProvisioningGroups";
        public const string VMPerformancesEntitySetName = "VMPerformances";
        public const string AgentEntitySetName = "Agent";
        public const string AgentCapabilitiesEntitySetName = "AgentCapabilities";
        public const string PropertySetXmlEntitySetName = "PropertySetXml";
        public const string StorageEntitySetName = "Storage";
        public const string HostToStorageEntitySetName = "HostToStorage";
        public const string HostNamePrefixesEntitySetName = "HostNamePrefixes";
        public const string AppAppearancesEntitySetName = "AppAppearances";
        public const string ConnectionCredentialsEntitySetName = "ConnectionCredentials";
        public const string HostReservationToStoragesEntitySetName = "HostReservationToStorages";
        public const string ApprovalPoliciesEntitySetName = "ApprovalPolicies";
        public const string ManagementEndpointsEntitySetName = "ManagementEndpoints";
        public const string PhysicalMachinesEntitySetName = "PhysicalMachines";
        public const string UsersEntitySetName = "Users";
        public const string StaticIPv4AddressesEntitySetName = "StaticIPv4Addresses";
        public const string StaticIPv4NetworkProfilesEntitySetName = "StaticIPv4NetworkProfiles";
        public const string StaticIPv4RangesEntitySetName = "StaticIPv4Ranges";
        public const string ManagementEndpointPropertiesEntitySetName = "ManagementEndpointProperties";
        public const string PhysicalMachinePropertiesEntitySetName = "PhysicalMachineProperties";
        public const string DataCollectionStatusesEntitySetName = "DataCollectionStatuses";
        public const string FilterSpecGroupsEntitySetName = "FilterSpecGroups";
        public const string FilterSpecsEntitySetName = "FilterSpecs";
        public const string ChangeStateRequestsEntitySetName = "ChangeStateRequests";
        public const string WorkItemEntitySetName = "WorkItem";
        public const string HostNicsEntitySetName = "HostNics";
        public const string VMDiskHardwaresEntitySetName = "VMDiskHardwares";
        public const string EnterpriseAdminGroupsEntitySetName = "EnterpriseAdminGroups";
        public const string VMToNetworkEntitySetName = "VMToNetwork";
        public const string UserFiltersEntitySetName = "UserFilters";
        public const string UserFilterExclusionsEntitySetName = "UserFilterExclusions";
        public const string WorkflowStateEventsEntitySetName = "WorkflowStateEvents";
        public const string GlobalProfilePropertiesEntitySetName = "GlobalProfileProperties";
        public const string HostPropertiesEntitySetName = "HostProperties";
        public const string HostReservationPropertiesEntitySetName = "HostReservationProperties";
        public const string ProvisioningGroupPropertiesEntitySetName = "ProvisioningGroupProperties";
        public const string RequestPropertiesEntitySetName = "RequestProperties";
        public const string VirtualMachineTemplatePropertiesEntitySetName = "VirtualMachineTemplateProperties";
        public const string MachineOperationsEntitySetName = "MachineOperations";
        public const string WorkflowOperationArgumentsEntitySetName = "WorkflowOperationArguments";
        public const string WorkflowOperationsEntitySetName = "WorkflowOperations";
        public const string EmailProfilesEntitySetName = "EmailProfiles";
        public const string VirtualMachineHistoriesEntitySetName = "VirtualMachineHistories";
        public const string HostNicToReservationsEntitySetName = "HostNicToReservations";
        public const string PhysicalControllersEntitySetName = "PhysicalControllers";
        public const string PhysicalNetworksEntitySetName = "PhysicalNetworks";
        public const string PhysicalStoragesEntitySetName = "PhysicalStorages";
        public const string VirtualMachineHistoryPropertiesEntitySetName = "VirtualMachineHistoryProperties";
        public const string StorageCostProfilesEntitySetName = "StorageCostProfiles";
        public const string FilesEntitySetName = "Files";
        public const string VirtualMachineExtsEntitySetName = "VirtualMachineExts";
        public const string MachineStateHistoriesEntitySetName = "MachineStateHistories";
        public const string MachineUsageHistoriesEntitySetName = "MachineUsageHistories";
        public const string MachineUsageByStatesEntitySetName = "MachineUsageByStates";
        public const string HostDiscoveriesEntitySetName = "HostDiscoveries";
        public const string HostReservationStatsEntitySetName = "HostReservationStats";
        public const string HostReservationToStorageStatsEntitySetName = "HostReservationToStorageStats";
        public const string InterfaceTypesEntitySetName = "InterfaceTypes";
        public const string VMSnapshotsEntitySetName = "VMSnapshots";
        public const string AlertEmailAddressesEntitySetName = "AlertEmailAddresses";
        public const string AlertItemsEntitySetName = "AlertItems";
        public const string AlertsEntitySetName = "Alerts";
        public const string HostStorageReservationPoliciesEntitySetName = "HostStorageReservationPolicies";
        public const string ControlInstancesEntitySetName = "ControlInstances";
        public const string ControlLayoutsEntitySetName = "ControlLayouts";
        public const string ControlTypesEntitySetName = "ControlTypes";
        public const string PropertyAttributesEntitySetName = "PropertyAttributes";
        public const string PropertyAttributeTypesEntitySetName = "PropertyAttributeTypes";
        public const string PropertyDefinitionsEntitySetName = "PropertyDefinitions";
        public const string PropertyDefinitionSetsEntitySetName = "PropertyDefinitionSets";
        public const string PropertyValuesEntitySetName = "PropertyValues";
        public const string StateOperationDefinitionsEntitySetName = "StateOperationDefinitions";
        public const string StateOperationsEntitySetName = "StateOperations";
        public const string StateOperationExecutionStatesEntitySetName = "StateOperationExecutionStates";
        public const string StateOperationDefinitionPropertiesEntitySetName = "StateOperationDefinitionProperties";
        public const string StateOperationPropertiesEntitySetName = "StateOperationProperties";
        public const string ApprovalDefinitionsEntitySetName = "ApprovalDefinitions";
        public const string ApprovalInstanceItemsEntitySetName = "ApprovalInstanceItems";
        public const string ApprovalInstancesEntitySetName = "ApprovalInstances";
        public const string AppServiceComponentsEntitySetName = "AppServiceComponents";
        public const string AppServiceComponentTemplatesEntitySetName = "AppServiceComponentTemplates";
        public const string AppServiceTemplatesEntitySetName = "AppServiceTemplates";
        public const string DisplayIconsEntitySetName = "DisplayIcons";
        public const string MachineCostViewsEntitySetName = "MachineCostViews";
        public const string LicenseKeysEntitySetName = "LicenseKeys";
        public const string EndpointUsageHistoryEntitySetName = "EndpointUsageHistory";
        public const string WorkflowMapsEntitySetName = "WorkflowMaps";
        public const string HostExtsEntitySetName = "HostExts";
        public const string HostToIsoesEntitySetName = "HostToIsoes";
        public const string IsoesEntitySetName = "Isoes";
    }
    #endregion
}
