namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// NetworkProfileRepository class manages the persistance of network profiles in the database.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public class NetworkProfileRepository : BaseRepository<StaticIPv4NetworkProfile, ManagementModelEntities>,
        IRepository<StaticIPv4NetworkProfile>
    {
        /// <summary>
        /// Initializes a new instance of the NetworkProfileRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public NetworkProfileRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the network profile identified by the id.
        /// </summary>
        /// <param name="id">The id of a network profile</param>
        /// <returns>A network profile or null if the profile can not be found by the id</returns>
        public override StaticIPv4NetworkProfile GetById(object id)
        {
            // This repository serves static IPv4 network profiles only, and any id that is not a
            // boxed Guid makes it return null.
            var profileId = id as Guid?;
            if (!profileId.HasValue)
            {
                return null;
            }

            // The match is on the profile's ID, and FirstOrDefault returns null when no static
            // IPv4 profile has it.
            return Context.StaticIPv4NetworkProfiles.Where(np => np.ID == profileId && true).FirstOrDefault();
        }
    }
}
