namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using WellaNor.Repository;

    /// <summary>
    /// IRepository interface lets you do the basic operations for any model object:
    /// Create, Read, Update and Delete
    /// </summary>
    /// <typeparam name="TItem">The model object type</typeparam>
    public interface IRepository<TItem>
    {
        /// <summary>
        /// Gets queryable object to traverse all objects.
        /// </summary>
        /// <returns>A queryable object to traverse all objects.</returns>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1024:UsePropertiesWhereAppropriate")]
        RepositoryServiceQuery<TItem> GetQueryable();

        /// <summary>
        /// Gets all objects from database
        /// </summary>
        /// <returns>All elements in database.</returns>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1024:UsePropertiesWhereAppropriate")]
        IEnumerable<TItem> GetAll();

        /// <summary>
        /// Gets the object identified by its id.
        /// </summary>
        /// <param name="id">Primary key in the database</param>
        /// <returns>An object from database or null if its not found</returns>
        TItem GetById(object id);

        /// <summary>
        /// Adds an item to underlying storage.
        /// </summary>
        /// <param name="item">The item that is added to the underlying storage</param>
        void Create(TItem item);

        /// <summary>
        /// Updates an item in the underlying storage.
        /// </summary>
        /// <param name="item">The item is updated in the underlying storage</param>
        void Update(TItem item);

        /// <summary>
        /// Deletes an item from the underlying storage.
        /// </summary>
        /// <param name="item">The item that is deleted from the underlying storage</param>
        void Delete(TItem item);
    }
}
