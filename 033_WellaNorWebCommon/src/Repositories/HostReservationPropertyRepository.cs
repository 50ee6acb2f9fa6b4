/*
 * Repository for HostReservationProperty entities in the management model context; it lists them
 * straight from the context's HostReservationProperties set and finds one by integer key.
 */
using System.Linq;

using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class HostReservationPropertyRepository : BaseRepository<HostReservationProperty, ManagementModelEntities>, IRepository<HostReservationProperty>
    {
        public HostReservationPropertyRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override IServerBackedCollection<HostReservationProperty> GetAll()
        {
            return ServerBackedCollectionFactory.Create(Context.HostReservationProperties);
        }

        public override HostReservationProperty GetById(object id)
        {
            // Any id that is not a boxed int, such as a long or a string, casts to null and
            // returns null; otherwise the set is filtered by Id and the first match or null is
            // returned.
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }

            return GetAll().Filter(hp => hp.Id == intId.Value).FirstOrDefault();
        }
    }
}
