/*
 * Reads DEM records from the repository model context. GetAll builds one query that expands
 * WorkflowInstances, Skills and DEMActiveOrchestrators, and GetById narrows that query by integer
 * Id, so single lookups carry the same related data as list reads.
 */
using System.Data.Services.Client;
using System.Linq;
using WellaNor.Web.Common.Models;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an repository for a Repository model
    /// </summary>
    public class DemRepository : BaseRepository<DEM, RepositoryModelEntities>
    {
        public DemRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override IServerBackedCollection<DEM> GetAll()
        {
            var all = Context.DEMs;
            return ServerBackedCollectionFactory.Create(all)
                .Expand( d => d.WorkflowInstances )
                .Expand(d => d.Skills)
                .Expand(d => d.DEMActiveOrchestrators);
        }

        public override DEM GetById(object id)
        {
            // Only a boxed int passes this cast, so a Guid, string or null id returns null without
            // any server query.
            var demId = id as int?;

            return !demId.HasValue ? null :
                            GetAll()
                .Filter(d => d.Id == demId.Value)
                .FirstOrDefault();
        }
    }
}
