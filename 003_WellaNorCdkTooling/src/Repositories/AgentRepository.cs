/*
 * Maps the generic repository operations for DEM entities onto the DEMs set of the context that
 * the unit of work supplies. Add, Update and Delete only record the change on that context and
 * send nothing by themselves.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    /// <summary>
    /// Repository for the agents (DEMs); all calls go through the context of the unit of work passed in.
    /// </summary>
    public class AgentRepository : BaseRepository<DEM, RepositoryModelEntities>,
                                   IRepository<DEM>
    {
        public AgentRepository(IUnitOfWork<RepositoryModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override DEM GetById(object id)
        {
            // Only a boxed int is accepted. Any other id type, and null, returns null instead of
            // throwing.
            var intId = id as int?;
            if (intId != null)
            {
                // Single throws when no DEM or more than one DEM has the id.
                return Context.DEMs.Where(item => item.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<DEM> GetAll()
        {
            // Returns the query itself, so callers can add ordering or filters before it runs.
            return Context.DEMs;
        }

        public override void Add(DEM item)
        {
            Context.AddToDEMs(item);
        }

        public override void Update(DEM item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(DEM item)
        {
            Context.DeleteObject(item);
        }
    }
}
