/*
 * Exposes the entity event definitions of the repository model context through a generic
 * repository. Callers can look one up by integer id, query all of them, or pass additions, updates
 * and deletions to the unit of work's context.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    public class EventDefinitionRepository : BaseRepository<EntityEventDefinition, RepositoryModelEntities>,
                                             IRepository<EntityEventDefinition>
    {
        public EventDefinitionRepository(IUnitOfWork<RepositoryModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override EntityEventDefinition GetById(object id)
        {
            var intId = id as int?;
            if (intId != null)
            {
                // A missing id throws from Single instead of returning null. Null comes only from
                // an id that is not an int.
                return Context.EntityEventDefinitions.Where(def => def.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<EntityEventDefinition> GetAll()
        {
            return Context.EntityEventDefinitions;
        }

        public override void Add(EntityEventDefinition item)
        {
            Context.AddToEntityEventDefinitions(item);
        }

        public override void Update(EntityEventDefinition item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(EntityEventDefinition item)
        {
            // The definition is handed to the context's DeleteObject, and nothing in this method
            // saves the change.
            Context.DeleteObject(item);
        }

    }
}
