/*
 * Looks up one host reservation policy by Guid, filtering the base repository's GetAll query on
 * its id field.
 */
namespace WellaNor.Web.Common.Repositories
{
    using System;
    using System.Linq;

    using WellaNor.ManagementModel;

    public class HostReservationPolicyRepository : BaseRepository<HostReservationPolicy, ManagementModelEntities>, IRepository<HostReservationPolicy>
    {
        public HostReservationPolicyRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override HostReservationPolicy GetById(object id)
        {
            var guidId = id as Guid?;
            if (guidId == null)
            {
                return null;
            }

            // Returns null when no policy matches, as it does for a non-Guid id.
            return GetAll().Filter(h => h.id == guidId.Value).FirstOrDefault();
        }
    }
}
