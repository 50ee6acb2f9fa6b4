namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// ReservationPolicyRepository class manages the persistance of reservation policies in the database.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public class ReservationPolicyRepository : BaseRepository<HostReservationPolicy, ManagementModelEntities>,
        IRepository<HostReservationPolicy>
    {
        /// <summary>
        /// Initializes a new instance of the ReservationPolicyRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public ReservationPolicyRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the reservation policy identified by the id.
        /// </summary>
        /// <param name="id">The id of a reservation policy</param>
        /// <returns>A reservation policy or null if the reservation policy can not be found by the id</returns>
        public override HostReservationPolicy GetById(object id)
        {
            // Any input other than a boxed Guid, including null, ends the method with a null
            // result.
            var policyId = id as Guid?;
            if (!policyId.HasValue)
            {
                return null;
            }

            // The key property is the lower-case id on the policy entity, and FirstOrDefault gives
            // null when no policy matches.
            return Context.HostReservationPolicies.Where(cp => cp.id == policyId && true).FirstOrDefault();
        }
    }
}
