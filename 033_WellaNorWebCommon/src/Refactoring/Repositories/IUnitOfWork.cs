namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;

    /// <summary>
    /// IUnitOfWork interface Used to ensure that all changes to context are committed in one batch update
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// Gets a writable data context
        /// </summary>
        /// <returns>A writable data context</returns>
        TContext GetContext<TContext>() where TContext : RepositoryServiceContext;

        /// <summary>
        /// Gets a repository of the specified type
        /// </summary>
        /// <typeparam name="T">The type of repository to retrieve</typeparam>
        /// <returns>A repository</returns>
        IRepository<T> GetRepository<T>();

        /// <summary>
        /// Commits the changes that have been made to all data contexts
        /// </summary>
        void Commit();
    }
}
