using System;
using WellaNor.Repository;

namespace WellaNor.Cdk.Tooling.Repositories
{
    /// <summary>
    /// Base of the repositories: each works on the context of the unit of work it is given, so its
    /// changes are staged there and sent when the unit of work commits.
    /// </summary>
    /// <typeparam name="TItem">The entity type.</typeparam>
    /// <typeparam name="TContext">The data service context holding the entity set.</typeparam>
    public abstract class BaseRepository<TItem, TContext> where TContext : RepositoryServiceContext
    {
        private readonly IUnitOfWork<TContext> unitOfWork;

        protected BaseRepository(IUnitOfWork<TContext> unitOfWork)
        {
            if (unitOfWork == null)
            {
                throw new ArgumentNullException("unitOfWork");
            }

            this.unitOfWork = unitOfWork;
        }

        protected TContext Context
        {
            get { return unitOfWork.Context; }
        }

        public abstract TItem GetById(object id);

        public abstract RepositoryServiceQuery<TItem> GetAll();

        public abstract void Add(TItem item);

        public abstract void Update(TItem item);

        public abstract void Delete(TItem item);
    }
}
