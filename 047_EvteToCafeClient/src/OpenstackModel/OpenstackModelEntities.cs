namespace WellaNor.OpenstackModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using WellaNor.Repository;

    /// <summary>
    /// Client context of the repository's Openstack model: the Openstack side of cloud blueprints.
    /// Its data service is Data/OpenstackModel.svc under the repository root.
    /// </summary>
    public class OpenstackModelEntities : RepositoryServiceContext
    {
        public OpenstackModelEntities(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        public RepositoryServiceQuery<OpenstackVirtualMachineTemplate> OpenstackVirtualMachineTemplates
        {
            get { return new RepositoryServiceQuery<OpenstackVirtualMachineTemplate>(this, "OpenstackVirtualMachineTemplates"); }
        }
    }

    /// <summary>The Openstack side of a blueprint, with the flavors it offers.</summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class OpenstackVirtualMachineTemplate
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public Guid VirtualMachineTemplateId { get; set; }
        [DataMember] public Collection<Flavor> Flavors { get; set; } = new Collection<Flavor>();
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class Flavor
    {
        [DataMember] public int Id { get; set; }
    }
}
