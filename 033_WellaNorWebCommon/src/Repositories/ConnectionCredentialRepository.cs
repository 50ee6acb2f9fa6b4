using System;
using System.Linq;
using WellaNor.ManagementModel;
namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// Repository class for managing business entities of type ConnectionCredential
    /// </summary>
    public class ConnectionCredentialRepository : BaseRepository<ConnectionCredential, ManagementModelEntities>
    {
        /// <summary>
        /// Creates an instance of the ConnectionCredentialRepository
        /// </summary>
        /// <param name="session">The business object context to use for database interaction.</param>
        public ConnectionCredentialRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Fetches the ConnectionCredential with the given id.
        /// </summary>
        /// <param name="id">The id of ConnectionCredential to fetch.</param>
        /// <returns>The ConnectionCredential with the given id.</returns>
        public override ConnectionCredential GetById(object id)
        {
            // Ids that are not boxed Guids, including null, produce null here rather than an
            // exception.
            var guidId = id as Guid?;
            if (!guidId.HasValue)
                return null;

            // The expand loads the credential's ManagementEndpoints with it in one fetch, so
            // callers can read them without a second query.
            return GetAll().Expand(c => c.ManagementEndpoints).Filter(c => c.CredentialID == guidId.Value).FirstOrDefault();
        }
    }
}
