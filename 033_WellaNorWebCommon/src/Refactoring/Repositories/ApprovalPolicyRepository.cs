/*
 * Repository for ApprovalPolicy entities; GetById matches the PolicyId column and returns null
 * when no policy has that id.
 */
using System;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    public class ApprovalPolicyRepository : BaseRepository<ApprovalPolicy, ManagementModelEntities>, IRepository<ApprovalPolicy>
    {
        /// <inheritdoc />
        public ApprovalPolicyRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <inheritdoc />
        public override ApprovalPolicy GetById(object id)
        {
            // An id that is not a Guid, such as its string form, gives no value here, so the
            // method returns null.
            Guid? policyId = id as Guid?;
			if (!policyId.HasValue)
				return null;

            return Context.ApprovalPolicies.Where(it => it.PolicyId == policyId && true).FirstOrDefault();
        }
    }
}
