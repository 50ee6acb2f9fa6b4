namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// EnterpriseGroupRepository class manages the persistance of groups in the database.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public class EnterpriseGroupRepository : BaseRepository<EnterpriseAdminGroup, ManagementModelEntities>,
        IRepository<EnterpriseAdminGroup>
    {
        /// <summary>
        /// Initializes a new instance of the EnterpriseGroupRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public EnterpriseGroupRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the enterprise group identified by the id of the enterprise group.
        /// </summary>
        /// <param name="id">The id of an enterprise group</param>
        /// <returns>A enterprise group or null if the enterprise group cannot be found by the id</returns>
        public override EnterpriseAdminGroup GetById(object id)
        {
            // A null id, a string id or any id that is not a boxed Guid skips the query and
            // returns null.
            var groupId = id as Guid?;
            if (!groupId.HasValue)
            {
                return null;
            }

            // The match is on EnterpriseAdminID, not on a separate group id field, so callers must
            // pass that key; null comes back when nothing matches.
            return Context.EnterpriseAdminGroups.Where(group => group.EnterpriseAdminID == groupId && true)
                .FirstOrDefault();
        }
    }
}
