using System;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// HostNetworkRepository class manages the persistance of host network interfaces in the database.
    /// </summary>
    public class HostNetworkRepository : BaseRepository<HostNic, ManagementModelEntities>,
        IRepository<HostNic>
    {
        /// <summary>
        /// Initializes a new instance of the HostNetworkRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public HostNetworkRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the host network interface identified by its id.
        /// </summary>
        /// <param name="id">The id of a host network interface</param>
        /// <returns>A host network interface or null if it can not be found by the id</returns>
        public override HostNic GetById(object id)
        {
            // Only a boxed Guid passes this check; strings, nulls and other types make the method
            // return null.
            var networkId = id as Guid?;
            if (!networkId.HasValue)
            {
                return null;
            }

            // The lookup is on HostNicID, and a missing network interface gives null instead of an
            // exception.
            return Context.HostNics.Where(n => n.HostNicID == networkId && true).FirstOrDefault();
        }
    }
}
