/*
 * Repository for UserLog entities in the management model context, found by integer UserLogId.
 */
using System.Linq;

using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class UserLogRepository : BaseRepository<UserLog, ManagementModelEntities>, IRepository<UserLog>
    {
        public UserLogRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override UserLog GetById(object id)
        {
            // Anything other than a boxed int casts to null and returns null; otherwise the first
            // row with that UserLogId, or null, is returned.
            var intId = id as int?;

            if (!intId.HasValue)
            {
                return null;
            }
            else
            {
                return GetAll().Filter(ul => ul.UserLogId == intId.Value).FirstOrDefault();
            }
        }
    }
}
