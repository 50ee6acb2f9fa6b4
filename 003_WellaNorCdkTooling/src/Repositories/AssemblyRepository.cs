/*
 * Wraps the assembly set of the repository model context taken from the unit of work. It offers
 * lookup by integer id, the full query, and add, update and delete calls that record changes on
 * that shared context.
 */
using System;
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    public class AssemblyRepository : BaseRepository<RepositoryAssembly, RepositoryModelEntities>,
                                      IRepository<RepositoryAssembly>
    {
        public AssemblyRepository(IUnitOfWork<RepositoryModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override RepositoryAssembly GetById(object id)
        {
            // An id of any other type, such as a long or a string, or a null id, makes this method
            // return null below.
            var intId = id as int?;
            if (intId != null)
            {
                // Single throws when no row or more than one row matches.
                return Context.RepositoryAssemblies.Where(a => a.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<RepositoryAssembly> GetAll()
        {
            return Context.RepositoryAssemblies;
        }

        public override void Add(RepositoryAssembly item)
        {
            Context.AddToRepositoryAssemblies(item);
        }

        public override void Update(RepositoryAssembly item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(RepositoryAssembly item)
        {
            Context.DeleteObject(item);
        }

    }
}
