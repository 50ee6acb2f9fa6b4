namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// HostStorageRepository class manages the persistance of host storage in the database.
    /// </summary>
    public class HostStorageRepository : BaseRepository<HostToStorage, ManagementModelEntities>,
        IRepository<HostToStorage>
    {
        /// <summary>
        /// Initializes a new instance of the HostStorageRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public HostStorageRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the host storage identified by its id.
        /// </summary>
        /// <param name="id">The id of a host storage</param>
        /// <returns>A host storage or null if it can not be found by the id</returns>
        public override HostToStorage GetById(object id)
        {
            // The id must be a boxed Guid; anything else, null included, gives null without a
            // query.
            var storageId = id as Guid?;
            if (!storageId.HasValue)
            {
                return null;
            }

            // The match is on HostToStorageID, the key of the link row, and the result is null
            // when that row is absent.
            return Context.HostToStorage.Where(st => st.HostToStorageID == storageId && true)
                .FirstOrDefault();
        }
    }
}
