using WellaNor.Repository;

namespace WellaNor.Cdk.Tooling.Repositories {
    /// <summary>
    /// Provides functionality to add, update, delete, and retrieve entities
    /// </summary>
    /// <typeparam name="TEntity">The type of the entity.</typeparam>
    public interface IRepository<TEntity> {
        /// <summary>
        /// Gets by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        TEntity GetById(object id);

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        RepositoryServiceQuery<TEntity> GetAll();

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        void Add(TEntity item);

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        void Update(TEntity item);

        /// <summary>
        /// Deletes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        void Delete(TEntity item);
    }
}
