/*
 * Reads workflow history instances with their latest result view expanded, and finds one by
 * integer Id by filtering that collection, so a returned instance includes the same expansion.
 */
using System.Linq;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowHistoryInstanceRepository : BaseRepository<WorkflowHistoryInstance, RepositoryModelEntities>
    {
        public WorkflowHistoryInstanceRepository(IBusinessSession session) : base(session)
        {
        }

        public override IServerBackedCollection<WorkflowHistoryInstance> GetAll()
        {
            var query = Context.WorkflowHistoryInstances;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(w => w.WorkflowHistoryLatestResultView);
        }

        public override WorkflowHistoryInstance GetById(object id)
        {
            // A missing or non-int id returns null at once rather than calling GetAll.
            var instanceId = id as int?;
            if (instanceId == null)
            {
                return null;
            }

            // FirstOrDefault yields null when no instance has the Id.
            return GetAll().Filter(w => w.Id == instanceId.Value).FirstOrDefault();
        }
    }
}
