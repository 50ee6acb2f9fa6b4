/*
 * Repository over the Model set of the repository model context, with the alias below choosing
 * that Model type. Lookups take an int id, and add, update and delete pass the entity to the
 * shared context.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    using Model = WellaNor.Repository.RepositoryModel.Model;

    public class ModelRepository : BaseRepository<Model, RepositoryModelEntities>,
                                   IRepository<Model>
    {
        public ModelRepository(IUnitOfWork<RepositoryModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override Model GetById(object id)
        {
            var intId = id as int?;
            if (intId != null)
            {
                // Single throws if the id is absent or appears more than once, so code that may
                // pass unknown ids has to handle that exception.
                return Context.Models.Where(m => m.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<Model> GetAll()
        {
            return Context.Models;
        }

        public override void Add(Model item)
        {
            Context.AddToModels(item);
        }

        public override void Update(Model item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(Model item)
        {
            Context.DeleteObject(item);
        }

    }
}
