using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an InterfaceType repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class InterfaceTypeRepository : BaseRepository<InterfaceType, ManagementModelEntities>, IRepository<InterfaceType>
    {
        public InterfaceTypeRepository( IBusinessSession session )
            : base( session )
        {
        }

        /// <summary>
        /// Returns an InterfaceType given its InterfaceTypeId
        /// </summary>
        /// <param name="id">The id of the InterfaceType</param>
        /// <returns>The InterfaceType as an InterfaceType type</returns>
        public override InterfaceType GetById( object id )
        {
            // InterfaceTypeId is a string key, so the id must be a string; a null id returns null
            // before any query.
            var stringId = id as string;

            return stringId == null ? null :
                    GetAll().Filter(c => c.InterfaceTypeId == stringId)
                            .FirstOrDefault();
        }
    }
}
