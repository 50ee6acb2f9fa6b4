namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// MachinePrefixRepository class manages the persistance of machine prefixes in the database.
    /// </summary>
    public class MachinePrefixRepository : BaseRepository<HostNamePrefix, ManagementModelEntities>,
        IRepository<HostNamePrefix>
    {
        /// <summary>
        /// Initializes a new instance of the MachinePrefixRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public MachinePrefixRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the machine prefix identified by the id of the machine prefix.
        /// </summary>
        /// <param name="id">The id of a machine prefix</param>
        /// <returns>A machine prefix or null if the machine prefix can not be found by the id</returns>
        public override HostNamePrefix GetById(object id)
        {
            // Only a boxed Guid is accepted as the prefix id; any other value returns null before
            // the query runs.
            var prefixId = id as Guid?;
            if (!prefixId.HasValue)
            {
                return null;
            }

            // The match is on HostnamePrefixID with FirstOrDefault, so an unknown id gives null
            // rather than an exception.
            return Context.HostNamePrefixes.Where(prefix => prefix.HostnamePrefixID == prefixId && true)
                .FirstOrDefault();
        }
    }
}
