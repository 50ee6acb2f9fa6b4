/*
 * Repository for WorkflowOperation entities in the management model context, with lookup by
 * integer Id and an Add that registers an operation together with its argument records.
 */
using System.Linq;

using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowOperationRepository : BaseRepository<WorkflowOperation, ManagementModelEntities>, IRepository<WorkflowOperation>
    {
        public WorkflowOperationRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override WorkflowOperation GetById(object id)
        {
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }

            return GetAll().Filter(w => w.Id == intId.Value && true).FirstOrDefault();
        }

        public override void Add(WorkflowOperation item)
        {
            // A null item is ignored, and a null argument collection adds the operation alone.
            if (item != null)
            {
                Context.AddToWorkflowOperations(item);
                if (item.WorkflowOperationArguments != null)
                {
                    foreach (var arg in item.WorkflowOperationArguments)
                    {
                        Context.AddToWorkflowOperationArguments(arg);
                        // Each argument is added and then linked, through the navigation named
                        // WorkflowOperation, to the operation held in the argument's own
                        // WorkflowOperation property.
                        Context.SetLink(arg, "WorkflowOperation", arg.WorkflowOperation);
                    }
                }
            }
        }
    }
}
