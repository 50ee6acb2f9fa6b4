/*
 * Repository for User entities in the management model context, looked up by integer UserID.
 */
using System.Linq;

using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    public class UserRepository : BaseRepository<User, ManagementModelEntities>, IRepository<User>
    {
        public UserRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override User GetById(object id)
        {
            // Any id that is not a boxed int, such as a long or a string, returns null without
            // querying.
            var intId = id as int?;

            if (!intId.HasValue)
            {
                return null;
            }
            else
            {
                return GetAll().Filter(u => u.UserID == intId.Value).FirstOrDefault();
            }
        }
    }
}
