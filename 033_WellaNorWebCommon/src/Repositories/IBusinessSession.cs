using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// Unit of work: changes made through its contexts and repositories are pending until Save is
    /// called.
    /// </summary>
    public interface IBusinessSession : System.IDisposable
    {
        /// <summary>
        /// Provides access to a specific context of entities that support operations
        /// and navigation properties
        /// </summary>
        /// <typeparam name="T">A context base class</typeparam>
        /// <returns></returns>
        T GetContext<T>()
            where T : RepositoryServiceContext;
        /// <summary>
        /// Saves any pending changes to the server.
        /// </summary>
        void Save();
        /// <summary>
        /// Provides for CRUD operations by entity type
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <returns></returns>
        IRepository<TItem> GetRepository<TItem>();
    }
}
