/*
 * Looks up a skill by integer Id through the base class's GetAll, which this class does not
 * override.
 */
using WellaNor.Repository.RepositoryModel;
using System.Linq;

namespace WellaNor.Web.Common.Repositories
{
    public class SkillRepository : BaseRepository<Skill, RepositoryModelEntities>
    {
        public SkillRepository(IBusinessSession session) : base(session)
        {
        }

        public override Skill GetById(object id)
        {
            // A null or non-int id, such as 5L, returns null without calling GetAll.
            var intId = id as int?;
            if (intId == null)
            {
                return null;
            }

            return GetAll().Filter(s => s.Id == intId.Value).FirstOrDefault();
        }
    }
}
