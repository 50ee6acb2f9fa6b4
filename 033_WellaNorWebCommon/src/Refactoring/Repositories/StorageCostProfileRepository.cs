namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// CostProfileRepository class manages the persistance of Storage cost profiles in the database.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public class StorageCostProfileRepository : BaseRepository<StorageCostProfile, ManagementModelEntities>,
        IRepository<StorageCostProfile>
    {
        /// <summary>
        /// Initializes a new instance of the StorageCostProfileRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public StorageCostProfileRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the storage cost profile identified by the id.
        /// </summary>
        /// <param name="id">The id of a storage cost profile</param>
        /// <returns>A storage cost profile or null if the profile can not be found by the id</returns>
        public override StorageCostProfile GetById(object id)
        {
            // Only a boxed Guid converts here; a string such as a Guid in text form, or any other
            // type, gives null rather than an exception.
            var costProfileId = id as Guid?;
            if (!costProfileId.HasValue)
            {
                return null;
            }

            // The id is compared as a nullable Guid inside the query, and FirstOrDefault returns
            // null when no cost profile matches instead of throwing.
            return Context.StorageCostProfiles.Where(cp => cp.Id == costProfileId && true).FirstOrDefault();
        }
    }
}
