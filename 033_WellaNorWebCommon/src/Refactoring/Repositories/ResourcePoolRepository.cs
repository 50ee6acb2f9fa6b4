namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// ResourcePoolRepository class manages the persistance of Resource Pools in the database.
    /// </summary>
    public class ResourcePoolRepository : BaseRepository<ResourcePool, ManagementModelEntities>,
        IRepository<ResourcePool>
    {
        /// <summary>
        /// Initializes a new instance of the ResourcePoolRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public ResourcePoolRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the resource pool identified by the id.
        /// </summary>
        /// <param name="id">The id of a resource pool</param>
        /// <returns>A resource pool or null if the resource pool can not be found by the id</returns>
        public override ResourcePool GetById(object id)
        {
            // Only a boxed Guid is taken as a resource pool id; every other input returns null at
            // once.
            var storageId = id as Guid?;
            if (!storageId.HasValue)
            {
                return null;
            }

            // The match is on ResourcePoolID, and an unknown pool id gives null rather than an
            // exception.
            return Context.ResourcePools.Where(p => p.ResourcePoolID == storageId && true).FirstOrDefault();
        }
    }
}
