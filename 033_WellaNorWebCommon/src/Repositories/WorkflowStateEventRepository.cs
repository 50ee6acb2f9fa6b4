/*
 * Repository for workflow state events, read through the management model context of the business
 * session. Every query here comes from GetAll, so each returned event has its WorkflowInfo loaded,
 * and GetById narrows that same query server-side.
 */
using System;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Repositories
{
    public class WorkflowStateEventRepository : BaseRepository<WorkflowStateEvent, WellaNor.ManagementModel.ManagementModelEntities>, IRepository<WorkflowStateEvent>
    {
        public WorkflowStateEventRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<WorkflowStateEvent> GetAll()
        {
            return ServerBackedCollectionFactory.Create<WorkflowStateEvent>(Context.WorkflowStateEvents).Expand(w => w.WorkflowInfo);
        }

        public override WorkflowStateEvent GetById(object id)
        {
            // Any id that is not a boxed Guid, such as null, a string or an int, becomes null
            // here, so GetById returns null rather than throwing.
            var guidId = id as Guid?;

            if (guidId == null)
            {
                return null;
            }

            return GetAll().Filter(wse => wse.WorkflowStateEventId == guidId.Value).FirstOrDefault();
        }
    }
}
