/*
 * Maps the generic repository operations for workflow schedules onto the WorkflowSchedules set of
 * the unit of work's context. Add, Update and Delete record the change on that shared context, so
 * other repositories from the same unit of work see one set of pending changes.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    /// <summary>
    /// Repository for workflow schedules; all calls go through the context of the unit of work passed in.
    /// </summary>
    public class ScheduleRepository : BaseRepository<WorkflowSchedule, RepositoryModelEntities>,
                                   IRepository<WorkflowSchedule>
    {
        public ScheduleRepository(IUnitOfWork<RepositoryModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override WorkflowSchedule GetById(object id)
        {
            // A non-int id, including null, yields null and not an exception.
            var intId = id as int?;
            if (intId != null)
            {
                // An int id must match exactly one schedule, because Single throws on zero or
                // several matches.
                return Context.WorkflowSchedules.Where(item => item.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<WorkflowSchedule> GetAll()
        {
            // Returned unexecuted, so callers can compose further operators.
            return Context.WorkflowSchedules;
        }

        public override void Add(WorkflowSchedule item)
        {
            Context.AddToWorkflowSchedules(item);
        }

        public override void Update(WorkflowSchedule item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(WorkflowSchedule item)
        {
            Context.DeleteObject(item);
        }
    }
}
