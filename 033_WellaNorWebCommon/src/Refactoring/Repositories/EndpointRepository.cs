namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// EndpointRepository class manages the persistance of endpoints in the database.
    /// </summary>
    public class EndpointRepository : BaseRepository<ManagementEndpoint, ManagementModelEntities>,
        IRepository<ManagementEndpoint>
    {
        /// <summary>
        /// Initializes a new instance of the EndpointRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public EndpointRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the endpoint identified by the id of the endpoint.
        /// </summary>
        /// <param name="id">The id of an endpoint</param>
        /// <returns>An endpoint or null if the endpoint can not be found by the id</returns>
        public override ManagementEndpoint GetById(object id)
        {
            // A null id or one of another type, a Guid string included, ends up here as an empty
            // nullable.
            var endpointId = id as Guid?;
            if (!endpointId.HasValue)
            {
                return null;
            }

            // FirstOrDefault gives null when no endpoint has this id, which keeps the null
            // contract of IRepository.GetById.
            return Context.ManagementEndpoints.Where(ep => ep.ManagementEndpointID == endpointId && true)
                .FirstOrDefault();
        }
    }
}
