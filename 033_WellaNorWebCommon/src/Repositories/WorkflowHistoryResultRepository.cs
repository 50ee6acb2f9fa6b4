/*
 * Returns workflow history results from the repository model context without expansions, and looks
 * one up by integer Id by filtering that plain collection.
 */
using System.Linq;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowHistoryResultRepository : BaseRepository<WorkflowHistoryResult, RepositoryModelEntities>
    {
        public WorkflowHistoryResultRepository(IBusinessSession session) : base(session)
        {
        }

        public override IServerBackedCollection<WorkflowHistoryResult> GetAll()
        {
            var query = Context.WorkflowHistoryResults;
            return ServerBackedCollectionFactory.Create(query);
        }

        public override WorkflowHistoryResult GetById(object id)
        {
            // Non-int ids, such as a Guid or 3L, and null all return null.
            var instanceId = id as int?;
            if (instanceId == null)
            {
                return null;
            }

            // With no match, FirstOrDefault gives null.
            return GetAll().Filter(w => w.Id == instanceId.Value).FirstOrDefault();
        }
    }
}
