/*
 * Maps the generic repository operations for skills onto the Skills set of the context that the
 * unit of work supplies. Add, Update and Delete only record the change on that context and send
 * nothing by themselves.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    /// <summary>
    /// Repository for skills; all calls go through the context of the unit of work passed in.
    /// </summary>
    public class SkillRepository : BaseRepository<Skill, RepositoryModelEntities>,
                                   IRepository<Skill>
    {
        public SkillRepository(IUnitOfWork<RepositoryModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override Skill GetById(object id)
        {
            // Any id that isn't a boxed int, null included, returns null.
            var intId = id as int?;
            if (intId != null)
            {
                // Single throws unless exactly one skill has the id.
                return Context.Skills.Where(item => item.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<Skill> GetAll()
        {
            // Returns the query unexecuted, so a caller's OrderBy or Where runs as part of it.
            return Context.Skills;
        }

        public override void Add(Skill item)
        {
            Context.AddToSkills(item);
        }

        public override void Update(Skill item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(Skill item)
        {
            Context.DeleteObject(item);
        }
    }
}
