/*
 * Serves SCVMM ISO images with their SCVMM server expanded, and finds one by integer key.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.ScvmmModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class ScvmmIsoRepository : BaseRepository<ISO, ScvmmModelEntities>, IRepository<ISO>
    {
        public ScvmmIsoRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<ISO> GetAll()
        {
            RepositoryServiceQuery<ISO> query = Context.ISOs;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(i => i.ScvmmServer);
        }

        public override ISO GetById(object id)
        {
            // Non-int keys, such as a long 7, return null before any query.
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            // Filters the same expanded query that GetAll builds, so a found ISO comes with the
            // same expansion.
            return GetAll().Filter(d => d.Id == intId.Value).FirstOrDefault();
        }
    }
}
