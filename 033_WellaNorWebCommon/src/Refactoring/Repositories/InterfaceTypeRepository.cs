namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// InterfaceTypeRepository lets you do the basic operations for interface types in the system:
    /// Create, Read, Update and Delete
    /// </summary>
    public class InterfaceTypeRepository : BaseRepository<InterfaceType, ManagementModelEntities>,
        IRepository<InterfaceType>
    {
        /// <summary>
        /// Initializes a new instance of the InterfaceTypeRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public InterfaceTypeRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the interface type identified by the id of the interface type.
        /// </summary>
        /// <param name="id">The id of an interface type</param>
        /// <returns>An interface type or null if the interface type can not be found by the id</returns>
        public override InterfaceType GetById(object id)
        {
            // Unlike the other repositories, this key is a string, so a Guid id gives null here.
            var interfaceTypeId = id as string;
            if (interfaceTypeId == null)
            {
                return null;
            }

            // The string comparison runs in the query, so whether case matters is decided by the
            // data source; null comes back on no match.
            return Context.InterfaceTypes.Where(it => it.InterfaceTypeId == interfaceTypeId && true)
                .FirstOrDefault();
        }
    }
}
