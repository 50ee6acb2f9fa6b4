/*
 * Generic repository that works through the context held by a unit of work. Each member reads
 * Context again from the unit of work and uses the entity set name derived from TItem, so queries,
 * adds, updates and deletes all go through that same context. Subclasses supply only GetById.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    public abstract class BaseRepository<TItem, TContext> : IRepository<TItem>
        where TContext : RepositoryServiceContext
        where TItem : class
    {
        protected IUnitOfWork UnitOfWork { get; private set; }

        protected TContext Context
        {
            get
            {
                // With no unit of work Context is null, and every member below that dereferences
                // it would then throw.
                return UnitOfWork == null ? null : UnitOfWork.GetContext<TContext>();
            }
        }

        /// <summary>
        /// This is virtual so a subclass can give the set name itself when the type-based lookup
        /// does not fit.
        /// </summary>
        protected virtual string EntitySetName
        {
            get
            {
                return Context.GetEntitySetFromType(typeof(TItem));
            }
        }

        protected BaseRepository(IUnitOfWork unitOfWork)
        {
            UnitOfWork = unitOfWork;
        }

        public virtual RepositoryServiceQuery<TItem> GetQueryable()
        {
            return Context.CreateQuery<TItem>(EntitySetName);
        }

        public virtual IEnumerable<TItem> GetAll()
        {
            return Context.CreateQuery<TItem>(EntitySetName).AsEnumerable();
        }

        public abstract TItem GetById(object id);

        public virtual void Create(TItem item)
        {
            // This only registers the item with the context under the entity set name; it does not
            // save.
            Context.AddObject(EntitySetName, item);
        }

        public virtual void Update(TItem item)
        {
            // The logic classes update entities they built themselves, so the item is attached
            // first when the context does not track it yet.
            Context.AttachIfNeeded(EntitySetName, item);
            Context.UpdateObject(item);
        }

        public virtual void Delete(TItem item)
        {
            // Attaching first lets an item the context does not track yet be deleted, as in
            // Update.
            Context.AttachIfNeeded(EntitySetName, item);
            Context.DeleteObject(item);
        }
    }
}
