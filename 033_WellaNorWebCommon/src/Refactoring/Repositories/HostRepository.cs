namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// HostRepository class manages the persistance of hosts in the database.
    /// </summary>
    public class HostRepository : BaseRepository<Host, ManagementModelEntities>,
        IRepository<Host>
    {
        /// <summary>
        /// Initializes a new instance of the HostRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public HostRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the host identified by the id of the host.
        /// </summary>
        /// <param name="id">The id of a host</param>
        /// <returns>A host or null if the host can not be found by the id</returns>
        public override Host GetById(object id)
        {
            // An id that is not a boxed Guid never reaches the database; the method returns null
            // for it at once.
            var hostId = id as Guid?;
            if (!hostId.HasValue)
            {
                return null;
            }

            // FirstOrDefault makes a missing host return null rather than throw.
            return Context.Hosts.Where(h => h.HostID == hostId && true).FirstOrDefault();
        }
    }
}
