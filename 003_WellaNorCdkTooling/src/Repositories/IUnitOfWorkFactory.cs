using WellaNor.Repository;

namespace WellaNor.Cdk.Tooling.Repositories {
    /// <summary>
    /// Creates UoW objects to interact with Repsrv
    /// </summary>
    public interface IUnitOfWorkFactory {
        /// <summary>
        /// Creates an in process Unit of Work
        /// </summary>
        /// <typeparam name="TContext">Context type to generate</typeparam>
        /// <param name="tasks">Set of tasks supported - typically: ReadWriteExecute</param>
        /// <returns>Instance of a service object</returns>
        IUnitOfWork<TContext> CreateUnitOfWork<TContext>(params string[] tasks) where TContext : RepositoryServiceContext;

        /// <summary>
        /// Creates an out of process Unit of Work (via the BES)
        /// </summary>
        /// <typeparam name="TContext">Context type to generate</typeparam>
        /// <param name="relativeRootRepositoryAddress">Root location of repository to use</param>
        /// <param name="tasks">Set of tasks supported - typically: ReadWriteExecute</param>
        /// <returns>Instance of a service object</returns>
        IUnitOfWork<TContext> CreateUnitOfWork<TContext>(string relativeRootRepositoryAddress, params string[] tasks) where TContext : RepositoryServiceContext;
    }
}
