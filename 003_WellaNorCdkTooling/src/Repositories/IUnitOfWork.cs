using System;
using System.Collections.Generic;
using WellaNor.Repository;

namespace WellaNor.Cdk.Tooling.Repositories {
    /// <summary>
    /// Maintains a list of objects affected by a business transaction and coordinates the writing out of changes and the resolution of concurrency problems.
    /// </summary>
    /// <typeparam name="TContext">The type of the context.</typeparam>
    public interface IUnitOfWork<TContext> : IDisposable where TContext : RepositoryServiceContext {
        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        TContext Context { get; }

        /// <summary>
        /// Gets the queue of operations to be performed for UOW completion.
        /// </summary>
        /// <value>The managed actions.</value>
        Queue<Action> ManagedActions {get;}

        /// <summary>
        /// Commits this instance.
        /// </summary>
        void Commit();

        /// <summary>
        /// Gets the repository.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity.</typeparam>
        /// <returns></returns>
        IRepository<TEntity> GetRepository<TEntity>();
    }
}
