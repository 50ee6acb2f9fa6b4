/*
 * Looks up one static IPv4 network profile by Guid, filtering the base repository's GetAll query
 * on its ID.
 */
namespace WellaNor.Web.Common.Repositories
{
    using System;
    using System.Linq;

    using WellaNor.ManagementModel;

    public class NetworkProfileRepository : BaseRepository<StaticIPv4NetworkProfile, ManagementModelEntities>, IRepository<StaticIPv4NetworkProfile>
    {
        public NetworkProfileRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override StaticIPv4NetworkProfile GetById(object id)
        {
            // A null or non-Guid id returns null without running a query.
            var guidId = id as Guid?;
            if (guidId == null)
            {
                return null;
            }

            return GetAll().Filter(s => s.ID == guidId.Value).FirstOrDefault();
        }
    }
}
