/*
 * Looks up workflow info records by Guid, matching WorkflowID against the key.
 */
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowInfoRepository : BaseRepository<WorkflowInfo, ManagementModelEntities>, IRepository<WorkflowInfo>
    {
        public WorkflowInfoRepository(IBusinessSession session) : base(session) { }

        public override WorkflowInfo GetById(object id)
        {
            // A key that is not a boxed Guid, such as a Guid written as a string, makes the method
            // return null.
            var guidId = id as System.Guid?;
            if (!guidId.HasValue)
            {
                return null;
            }
            return GetAll().Filter(w => w.WorkflowID == guidId.Value).FirstOrDefault();
        }
    }
}
