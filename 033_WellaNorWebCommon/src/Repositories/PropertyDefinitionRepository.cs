using System.Linq;
using WellaNor.Web.Common.Models;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an property definition from VM Model repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class PropertyDefinitionRepository : BaseRepository<PropertyDefinition, ManagementModelEntities>, IRepository<PropertyDefinition>
    {
        public PropertyDefinitionRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns a query collection for all PropertyDefinition objects
        /// </summary>
        /// <returns>An IServerBackedCollection of type PropertyDefinition</returns>
        public override IServerBackedCollection<PropertyDefinition> GetAll()
        {
            var all = Context.PropertyDefinitions;
            // First() inside Expand only names the path through PropertyAttributes to each
            // attribute's type; it is not evaluated on the client and does not fail on an empty
            // list.
            return ServerBackedCollectionFactory.Create(all)
                                                .Expand(d => d.PropertyAttributes.First().PropertyAttributeType)
                                                .Expand(d => d.ControlType);
        }

        /// <summary>
        /// Returns a PropertyDefinition given its unique ID
        /// </summary>
        /// <returns>A PropertyDefinition object</returns>
        public override PropertyDefinition GetById(object id)
        {
            // Only a boxed int matches; any other id type returns null without a query.
            var intId = id as int?;

            return !intId.HasValue ? null :
                         this.GetAll()                             
                            .Filter( c => c.Id == intId.Value && true)
                            .FirstOrDefault();
        }
    }
}
