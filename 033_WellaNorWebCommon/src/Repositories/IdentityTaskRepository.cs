/*
 * Repository for IdentityTask entities in the security model context, which looks a task up by its
 * string Sid.
 */
using System.Linq;

using WellaNor.Repository;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class IdentityTaskRepository : BaseRepository<IdentityTask, SecurityModelContext>, IRepository<IdentityTask>
    {
        public IdentityTaskRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override IdentityTask GetById(object id)
        {
            // A non-string id casts to null, so the filter then compares Sid against null.
            return GetAll().Filter(t => t.Sid == id as string).FirstOrDefault();
        }
    }
}
