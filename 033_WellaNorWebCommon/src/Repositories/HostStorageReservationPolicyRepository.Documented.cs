using System;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// Repository class for managing business entities of type HostStorageReservationPolicy
    /// </summary>
    public class HostStorageReservationPolicyRepository : BaseRepository<HostStorageReservationPolicy, ManagementModelEntities>
    {
        /// <summary>
        /// Creates an instance of the HostStorageReservationPolicyRepository
        /// </summary>
        /// <param name="session">The business object context to use for database interaction.</param>
        public HostStorageReservationPolicyRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Fetches the HostStorageReservationPolicy with the given id.
        /// </summary>
        /// <param name="id">The id of HostStorageReservationPolicy to fetch.</param>
        /// <returns>The HostStorageReservationPolicy with the given id.</returns>
        public override HostStorageReservationPolicy GetById(object id)
        {
            // Any id other than a boxed Guid returns null, so a missing policy and a badly typed
            // id look the same to callers.
            var guidId = id as Guid?;
            if (!guidId.HasValue)
                return null;

            // Unlike the credential lookup, nothing related is expanded, so only the policy's own
            // fields come back.
            return GetAll().Filter(c => c.HostStorageReservationPolicyID == guidId.Value).FirstOrDefault();
        }
    }
}
