using System.Diagnostics.CodeAnalysis;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// Defines interaction with a given object type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IRepository<T>
    {
        /// <summary>
        /// Returns a lazily queried server collection, so filters and paging can still be added
        /// before it is read.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is more accurately a method")]
        IServerBackedCollection<T> GetAll();
        /// <summary>
        /// Id is untyped, so the caller must pass the key type the entity uses.
        /// </summary>
        T GetById(object id);
        void Add(T item);
        void Update(T item);
        /// <summary>
        /// Like Add and Update, this is expected to take effect when the owning session saves.
        /// </summary>
        void Delete(T item);
    }
}
