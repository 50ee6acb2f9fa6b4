/*
 * Looks up approval policies by Guid, matching PolicyId against the key.
 */
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Repositories
{
    public class ApprovalPolicyRepository : BaseRepository<ApprovalPolicy, ManagementModelEntities>, IRepository<ApprovalPolicy>
    {
        public ApprovalPolicyRepository(IBusinessSession session) : base(session) { }

        public override ApprovalPolicy GetById(object id)
        {
            // A key that is not a boxed Guid, such as its string form, makes the method return
            // null.
            var guidId = id as System.Guid?;
            if (!guidId.HasValue)
            {
                return null;
            }
            return GetAll().Filter(a => a.PolicyId == guidId.Value).FirstOrDefault();
        }
    }
}
