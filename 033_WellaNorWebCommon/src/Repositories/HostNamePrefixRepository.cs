/*
 * Looks up one host name prefix by Guid, narrowing the base repository's GetAll query with a
 * filter on its key.
 */
namespace WellaNor.Web.Common.Repositories
{
    using System;
    using System.Linq;

    using WellaNor.ManagementModel;

    public class HostNamePrefixRepository : BaseRepository<HostNamePrefix, ManagementModelEntities>, IRepository<HostNamePrefix>
    {
        public HostNamePrefixRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override HostNamePrefix GetById(object id)
        {
            // Ids that are not boxed Guids, null included, give null rather than an exception.
            var guidId = id as Guid?;
            if (guidId == null)
            {
                return null;
            }

            return GetAll().Filter(h => h.HostnamePrefixID == guidId.Value).FirstOrDefault();
        }
    }
}
