namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// ProvisioningGroupRepository class manages the persistance of groups in the database.
    /// </summary>
    public class ProvisioningGroupRepository : BaseRepository<ProvisioningGroup, ManagementModelEntities>,
        IRepository<ProvisioningGroup>
    {
        /// <summary>
        /// Initializes a new instance of the ProvisioningGroupRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public ProvisioningGroupRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the group identified by the id of the group.
        /// </summary>
        /// <param name="id">The id of an group</param>
        /// <returns>A group or null if the group can not be found by the id</returns>
        public override ProvisioningGroup GetById(object id)
        {
            // The as-cast to Guid? accepts only a boxed Guid; every other input, null included,
            // makes the lookup return null.
            var groupId = id as Guid?;
            if (!groupId.HasValue)
            {
                return null;
            }

            // Only the first group with the matching GroupID is returned, and null comes back when
            // there is none.
            return Context.ProvisioningGroups.Where(group => group.GroupID == groupId && true).FirstOrDefault();
        }
    }
}
