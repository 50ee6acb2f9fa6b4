/*
 * Returns workflow instances from the repository model context as a collection with no expansions,
 * and finds one by integer Id within it.
 */
using System.Linq;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowInstanceRepository : BaseRepository<WorkflowInstance, RepositoryModelEntities>
    {
        public WorkflowInstanceRepository(IBusinessSession session) : base(session)
        {
        }

        public override IServerBackedCollection<WorkflowInstance> GetAll()
        {
            var query = Context.WorkflowInstances;
            return ServerBackedCollectionFactory.Create(query);
        }

        public override WorkflowInstance GetById(object id)
        {
            // Only a boxed int is accepted; null or another type returns null before any lookup.
            var instanceId = id as int?;
            if (instanceId == null)
            {
                return null;
            }

            return GetAll().Filter(w => w.Id == instanceId.Value).FirstOrDefault();
        }
    }
}
