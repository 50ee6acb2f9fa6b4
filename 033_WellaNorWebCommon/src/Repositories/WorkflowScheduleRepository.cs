/*
 * Reads workflow schedules with each schedule's workflow definition expanded, and GetById filters
 * that collection, so a schedule fetched by Id includes the expansion too.
 */
using System.Linq;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowScheduleRepository : BaseRepository<WorkflowSchedule, RepositoryModelEntities>
    {
        public WorkflowScheduleRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<WorkflowSchedule> GetAll()
        {
            var query = Context.WorkflowSchedules;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(ws => ws.WorkflowDefinition);
        }

        public override WorkflowSchedule GetById(object id)
        {
            // Null or non-int ids, such as the string "2", return null at once.
            var instanceId = id as int?;
            if (instanceId == null)
            {
                return null;
            }

            // FirstOrDefault returns null if no schedule has that Id.
            return GetAll().Filter(w => w.Id == instanceId.Value).FirstOrDefault();
        }
    }
}
