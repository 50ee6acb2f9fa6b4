using System;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an MachineOperation repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class MachineOperationRepository : BaseRepository<MachineOperation, ManagementModelEntities>, IRepository<MachineOperation>
    {
        public MachineOperationRepository( IBusinessSession session )
            : base( session )
        {
        }

        /// <summary>
        /// Returns an MachineOperation given its id
        /// </summary>
        /// <param name="id">The id of the MachineOperation</param>
        /// <returns>The MachineOperation as an MachineOperation type</returns>
        public override MachineOperation GetById( object id )
        {
            // Only a boxed Guid matches; any other id type returns null rather than throwing.
            var guidId = id as Guid?;

            return !guidId.HasValue ? null :
                   GetAll().Filter(c => c.Id == guidId.Value && true)
                           .FirstOrDefault();
        }
    }
}
