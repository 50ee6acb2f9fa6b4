using System;
using System.Collections.Generic;
using WellaNor.Repository;
using Unity;
using Unity.Resolution;

namespace WellaNor.Cdk.Tooling.Repositories
{
    /// <summary>
    /// One business transaction on a repository model: repositories handed out by it stage their
    /// changes on its context, and Commit runs the queued actions in order, then saves the context.
    /// </summary>
    /// <typeparam name="TContext">The type of the context.</typeparam>
    public class UnitOfWork<TContext> : IUnitOfWork<TContext> where TContext : RepositoryServiceContext
    {
        private readonly IUnityContainer container;

        public UnitOfWork(IUnityContainer container, TContext context)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.container = container;
            Context = context;
            ManagedActions = new Queue<Action>();
        }

        public TContext Context { get; private set; }

        public Queue<Action> ManagedActions { get; private set; }

        public void Commit()
        {
            while (ManagedActions.Count > 0)
            {
                ManagedActions.Dequeue()();
            }

            Context.SaveChanges();
        }

        /// <summary>
        /// The repository registered for the entity type, built on this unit of work.
        /// </summary>
        public IRepository<TEntity> GetRepository<TEntity>()
        {
            return container.Resolve<IRepository<TEntity>>(new ParameterOverride("unitOfWork", this));
        }

        /// <summary>
        /// Drops the actions not yet run; changes never committed are not sent.
        /// </summary>
        public void Dispose()
        {
            ManagedActions.Clear();
        }
    }
}
