/*
 * Declares a WCF Data Services client context for the network model and the entity classes its
 * queries return. VCNSModelEntities derives from RepositoryServiceContext and exposes one query
 * per entity set; each getter builds a new RepositoryServiceQuery bound to this context and the
 * set name, so every access starts from a fresh query object. The entities carry
 * DataContract(IsReference = true), so an object reached by two paths in one graph is serialized
 * once and referenced elsewhere, and DataServiceKey names the property that identifies each
 * entity. Collection properties start empty, so they are not null unless a caller assigns null.
 */
namespace WellaNor.VCNSModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using WellaNor.Repository;

    /// <summary>
    /// Client context of the repository's network-virtualization model (VCNSModel): the network
    /// side of multi-machine blueprints, the network endpoints and the address-group links of
    /// reservations. Its data service is Data/VCNSModel.svc under the repository root.
    /// </summary>
    public class VCNSModelEntities : RepositoryServiceContext
    {
        /// <summary>
        /// The service root is passed on unchanged to RepositoryServiceContext.
        /// </summary>
        public VCNSModelEntities(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        public RepositoryServiceQuery<VCNSAppServiceTemplate> VCNSAppServiceTemplates
        {
            // The set name is a plain string and must match the entity set the data service
            // exposes; a misspelling compiles and fails only when the query runs.
            get { return new RepositoryServiceQuery<VCNSAppServiceTemplate>(this, "VCNSAppServiceTemplates"); }
        }

        public RepositoryServiceQuery<VCNSEndpoint> VCNSEndpoints
        {
            // A new query object on every access, like the other set properties; nothing is cached
            // in the context here.
            get { return new RepositoryServiceQuery<VCNSEndpoint>(this, "VCNSEndpoints"); }
        }

        public RepositoryServiceQuery<AddressGroupToReservation> AddressGroupToReservations
        {
            get { return new RepositoryServiceQuery<AddressGroupToReservation>(this, "AddressGroupToReservations"); }
        }
    }

    /// <summary>The network side of a multi-machine blueprint (keyed by the blueprint).</summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class VCNSAppServiceTemplate
    {
        /// <summary>
        /// Integer key named by DataServiceKey("Id"), as on most entities of this model.
        /// </summary>
        [DataMember] public int Id { get; set; }
        /// <summary>
        /// The two template ids are Guid values that point into another model by id, not navigation
        /// properties, so nothing here loads the templates they name.
        /// </summary>
        [DataMember] public Guid VirtualMachineTemplateId { get; set; }
        [DataMember] public Guid EdgeVirtualMachineTemplateId { get; set; }
        /// <summary>
        /// Single references to other entities of this model; each is null until set or filled by
        /// the service.
        /// </summary>
        [DataMember] public NetworkScope NetworkScope { get; set; }
        [DataMember] public LoadBalancer LoadBalancer { get; set; }
        /// <summary>
        /// Initialized empty so a template built in code can add profiles and component templates
        /// without creating the collections first.
        /// </summary>
        [DataMember] public Collection<VCNSNetworkProfile> VCNSNetworkProfiles { get; set; } = new Collection<VCNSNetworkProfile>();
        [DataMember] public Collection<VCNSAppServiceComponentTemplate> VCNSAppServiceComponentTemplates { get; set; } = new Collection<VCNSAppServiceComponentTemplate>();
    }

    /// <summary>
    /// A component part of a multi-machine blueprint's network side, listed in
    /// VCNSAppServiceTemplate.VCNSAppServiceComponentTemplates.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class VCNSAppServiceComponentTemplate
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public Collection<SecurityGroup> SecurityGroups { get; set; } = new Collection<SecurityGroup>();
        [DataMember] public Collection<SecurityPolicy> SecurityPolicies { get; set; } = new Collection<SecurityPolicy>();
        [DataMember] public Collection<SecurityTag> SecurityTags { get; set; } = new Collection<SecurityTag>();
        /// <summary>
        /// The same Backendpool type is also reached through LoadBalancer.Backendpools; with
        /// IsReference, one pool object shared by both paths is serialized once.
        /// </summary>
        [DataMember] public Collection<Backendpool> Backendpool { get; set; } = new Collection<Backendpool>();
    }

    /// <summary>Links a blueprint's network to a network profile of the management model.</summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class VCNSNetworkProfile
    {
        [DataMember] public int Id { get; set; }
        /// <summary>
        /// Guid id of the network profile in the management model, held as a plain value.
        /// </summary>
        [DataMember] public Guid NetworkProfileID { get; set; }
    }

    /// <summary>
    /// Network scope of a blueprint, holding the clusters it spans.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class NetworkScope
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public Collection<Cluster> Clusters { get; set; } = new Collection<Cluster>();
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class Cluster
    {
        [DataMember] public int Id { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class LoadBalancer
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public Collection<Backendpool> Backendpools { get; set; } = new Collection<Backendpool>();
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class Backendpool
    {
        [DataMember] public int Id { get; set; }
        /// <summary>
        /// A pool holds its virtual IPs and service ports; each port may carry one health check.
        /// </summary>
        [DataMember] public Collection<VirtualIP> VirtualIPs { get; set; } = new Collection<VirtualIP>();
        [DataMember] public Collection<ServicePort> ServicePorts { get; set; } = new Collection<ServicePort>();
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class VirtualIP
    {
        [DataMember] public int Id { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class ServicePort
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public HealthCheck HealthCheck { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class HealthCheck
    {
        [DataMember] public int Id { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class SecurityGroup
    {
        [DataMember] public int Id { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class SecurityPolicy
    {
        [DataMember] public int Id { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class SecurityTag
    {
        [DataMember] public int Id { get; set; }
    }

    /// <summary>A network (NSX) endpoint; it belongs to a management endpoint.</summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class VCNSEndpoint
    {
        [DataMember] public int Id { get; set; }
        /// <summary>
        /// Guid id of the owning management endpoint, held as a plain value rather than a
        /// navigation property.
        /// </summary>
        [DataMember] public Guid ManagementEndpointId { get; set; }
    }

    /// <summary>An address group of an edge interface assigned to a reservation.</summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class AddressGroupToReservation
    {
        /// <summary>
        /// A link entity: reading the edge behind a reservation's address group goes
        /// link.AddressGroup.NetworkInterface.Edge, and each hop is a reference that can be null.
        /// </summary>
        [DataMember] public int Id { get; set; }
        [DataMember] public AddressGroup AddressGroup { get; set; }
        [DataMember] public VCNSHostReservation VCNSHostReservation { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class AddressGroup
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public NetworkInterface NetworkInterface { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class NetworkInterface
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public Edge Edge { get; set; }
    }

    /// <summary>An edge gateway; EdgeType "distributedRouter" is a distributed logical router.</summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class Edge
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string EdgeType { get; set; }
    }

    /// <summary>The network side of a host reservation of the management model.</summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("HostReservationId")]
    public class VCNSHostReservation
    {
        /// <summary>
        /// The only entity here keyed by a Guid rather than an int Id, as
        /// DataServiceKey("HostReservationId") above states.
        /// </summary>
        [DataMember] public Guid HostReservationId { get; set; }
    }
}
