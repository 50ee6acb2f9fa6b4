namespace WellaNor.AmazonWSModel
{
    using System;
    using System.Data.Services.Client;
    using WellaNor.Repository;
    using WellaNor.ManagementModel;
    using System.Diagnostics.CodeAnalysis;
    
    
    /// <summary>
    /// There are no comments for AmazonWSModelEntities in the schema.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "5.2.0.0")]
    public class AmazonWSModelEntities : RepositoryServiceContext
    {
        
        public const string AmazonWSModelEntitiesApplicationName = "Amazon";
        
        public const string FullAccesstoModelTaskName = "Full Access to Model";
        
        public const string ManageReservationsTaskName = "Manage Reservations";
        
        public const string ManageKeyPairsTaskName = "Manage KeyPairs";
        
        public const string ManageEBSVolumesTaskName = "Manage EBS Volumes";
        
        public const string ManageBlueprintsTaskName = "Manage Blueprints";
        
        public const string ManageInstancesTaskName = "Manage Instances";
        
        public const string ImagesEntitySetName = "Images";
        
        public const string SecurityGroupsEntitySetName = "SecurityGroups";
        
        public const string KeyPairsEntitySetName = "KeyPairs";
        
        public const string AvailabilityZonesEntitySetName = "AvailabilityZones";
        
        public const string AccessKeysEntitySetName = "AccessKeys";
        
        public const string InstanceTypesEntitySetName = "InstanceTypes";
        
        public const string RegionsEntitySetName = "Regions";
        
        public const string ElasticLoadBalancersEntitySetName = "ElasticLoadBalancers";
        
        public const string VirtualPrivateCloudsEntitySetName = "VirtualPrivateClouds";
        
        public const string ElasticBlockStorageVolumesEntitySetName = "ElasticBlockStorageVolumes";
        
        public const string SubnetsEntitySetName = "Subnets";
        
        public const string ElasticIpAddressesEntitySetName = "ElasticIpAddresses";
        
        public const string ListenersEntitySetName = "Listeners";
        
        public const string AmazonHostReservationsEntitySetName = "AmazonHostReservations";
        
        public const string AmazonVirtualMachineTemplatesEntitySetName = "AmazonVirtualMachineTemplates";
        
        public const string InstancesEntitySetName = "Instances";
        
        public const string ElasticLoadBalancerInstanceStatesEntitySetName = "ElasticLoadBalancerInstanceStates";
        
        public AmazonWSModelEntities(System.Uri serviceRoot) : 
                base(serviceRoot)
        {
        }
        
        public RepositoryServiceQuery<Image> Images
        {
            get
            {
                return new RepositoryServiceQuery<Image>(this, ImagesEntitySetName);
            }
        }
        
        public void AddToImages(Image value)
        {
            base.AddObject(ImagesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<SecurityGroup> SecurityGroups
        {
            get
            {
                return new RepositoryServiceQuery<SecurityGroup>(this, SecurityGroupsEntitySetName);
            }
        }
        
        public void AddToSecurityGroups(SecurityGroup value)
        {
            base.AddObject(SecurityGroupsEntitySetName, value);
        }
        
        public RepositoryServiceQuery<KeyPair> KeyPairs
        {
            get
            {
                return new RepositoryServiceQuery<KeyPair>(this, KeyPairsEntitySetName);
            }
        }
        
        public void AddToKeyPairs(KeyPair value)
        {
            base.AddObject(KeyPairsEntitySetName, value);
        }
        
        public RepositoryServiceQuery<AvailabilityZone> AvailabilityZones
        {
            get
            {
                return new RepositoryServiceQuery<AvailabilityZone>(this, AvailabilityZonesEntitySetName);
            }
        }
        
        public void AddToAvailabilityZones(AvailabilityZone value)
        {
            base.AddObject(AvailabilityZonesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<AccessKey> AccessKeys
        {
            get
            {
                return new RepositoryServiceQuery<AccessKey>(this, AccessKeysEntitySetName);
            }
        }
        
        public void AddToAccessKeys(AccessKey value)
        {
            base.AddObject(AccessKeysEntitySetName, value);
        }
        
        public RepositoryServiceQuery<InstanceType> InstanceTypes
        {
            get
            {
                return new RepositoryServiceQuery<InstanceType>(this, InstanceTypesEntitySetName);
            }
        }
        
        public void AddToInstanceTypes(InstanceType value)
        {
            base.AddObject(InstanceTypesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<Region> Regions
        {
            get
            {
                return new RepositoryServiceQuery<Region>(this, RegionsEntitySetName);
            }
        }
        
        public void AddToRegions(Region value)
        {
            base.AddObject(RegionsEntitySetName, value);
        }
        
        public RepositoryServiceQuery<ElasticLoadBalancer> ElasticLoadBalancers
        {
            get
            {
                return new RepositoryServiceQuery<ElasticLoadBalancer>(this, ElasticLoadBalancersEntitySetName);
            }
        }
        
        public void AddToElasticLoadBalancers(ElasticLoadBalancer value)
        {
            base.AddObject(ElasticLoadBalancersEntitySetName, value);
        }
        
        public RepositoryServiceQuery<VirtualPrivateCloud> VirtualPrivateClouds
        {
            get
            {
                return new RepositoryServiceQuery<VirtualPrivateCloud>(this, VirtualPrivateCloudsEntitySetName);
            }
        }
        
        public void AddToVirtualPrivateClouds(VirtualPrivateCloud value)
        {
            base.AddObject(VirtualPrivateCloudsEntitySetName, value);
        }
        
        public RepositoryServiceQuery<ElasticBlockStorageVolume> ElasticBlockStorageVolumes
        {
            get
            {
                return new RepositoryServiceQuery<ElasticBlockStorageVolume>(this, ElasticBlockStorageVolumesEntitySetName);
            }
        }
        
        public void AddToElasticBlockStorageVolumes(ElasticBlockStorageVolume value)
        {
            base.AddObject(ElasticBlockStorageVolumesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<Subnet> Subnets
        {
            get
            {
                return new RepositoryServiceQuery<Subnet>(this, SubnetsEntitySetName);
            }
        }
        
        public void AddToSubnets(Subnet value)
        {
            base.AddObject(SubnetsEntitySetName, value);
        }
        
        public RepositoryServiceQuery<ElasticIpAddress> ElasticIpAddresses
        {
            get
            {
                return new RepositoryServiceQuery<ElasticIpAddress>(this, ElasticIpAddressesEntitySetName);
            }
        }
        
        public void AddToElasticIpAddresses(ElasticIpAddress value)
        {
            base.AddObject(ElasticIpAddressesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<Listener> Listeners
        {
            get
            {
                return new RepositoryServiceQuery<Listener>(this, ListenersEntitySetName);
            }
        }
        
        public void AddToListeners(Listener value)
        {
            base.AddObject(ListenersEntitySetName, value);
        }
        
        public RepositoryServiceQuery<AmazonHostReservation> AmazonHostReservations
        {
            get
            {
                return new RepositoryServiceQuery<AmazonHostReservation>(this, AmazonHostReservationsEntitySetName);
            }
        }
        
        public void AddToAmazonHostReservations(AmazonHostReservation value)
        {
            base.AddObject(AmazonHostReservationsEntitySetName, value);
        }
        
        public RepositoryServiceQuery<AmazonVirtualMachineTemplate> AmazonVirtualMachineTemplates
        {
            get
            {
                return new RepositoryServiceQuery<AmazonVirtualMachineTemplate>(this, AmazonVirtualMachineTemplatesEntitySetName);
            }
        }
        
        public void AddToAmazonVirtualMachineTemplates(AmazonVirtualMachineTemplate value)
        {
            base.AddObject(AmazonVirtualMachineTemplatesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<Instance> Instances
        {
            get
            {
                return new RepositoryServiceQuery<Instance>(this, InstancesEntitySetName);
            }
        }
        
        public void AddToInstances(Instance value)
        {
            base.AddObject(InstancesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<ElasticLoadBalancerInstanceState> ElasticLoadBalancerInstanceStates
        {
            get
            {
                return new RepositoryServiceQuery<ElasticLoadBalancerInstanceState>(this, ElasticLoadBalancerInstanceStatesEntitySetName);
            }
        }
        
        public void AddToElasticLoadBalancerInstanceStates(ElasticLoadBalancerInstanceState value)
        {
            base.AddObject(ElasticLoadBalancerInstanceStatesEntitySetName, value);
        }
    }
}
