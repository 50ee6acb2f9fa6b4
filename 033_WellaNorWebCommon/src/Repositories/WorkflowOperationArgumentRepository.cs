/*
 * Finds a workflow operation argument by integer Id using the base class's GetAll, which is not
 * overridden here.
 */
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowOperationArgumentRepository : BaseRepository<WorkflowOperationArgument, ManagementModelEntities>, IRepository<WorkflowOperationArgument>
    {
        public WorkflowOperationArgumentRepository(IBusinessSession session) : base(session) { }

        public override WorkflowOperationArgument GetById(object id)
        {
            // For id 4 the filter matches Id 4; null or non-int ids return null.
            var intId = id as int?;
            if (intId == null)
            {
                return null;
            }

            return GetAll().Filter(w => w.Id == intId.Value).FirstOrDefault();
        }
    }
}
