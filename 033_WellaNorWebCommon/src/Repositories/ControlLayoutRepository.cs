using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents a ControlLayout repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class ControlLayoutRepository : BaseRepository<ControlLayout, ManagementModelEntities>, IRepository<ControlLayout>
    {
        public ControlLayoutRepository( IBusinessSession session )
            : base( session )
        {
        }

        /// <summary>
        /// Returns a ControlLayout given its id
        /// </summary>
        /// <param name="id">The id of the ControlLayout</param>
        /// <returns>The ControlLayout as a ControlLayout type</returns>
        public override ControlLayout GetById( object id )
        {
            // The as-cast yields null for a null id, a boxed value of another type, or a long, so
            // only a boxed int matches.
            var intId = id as int?;

            if( !intId.HasValue )
            {
                // Returning null on a wrong id type matches the not-found case instead of
                // throwing.
                return null;
            }

            return GetAll()
                .Filter( c => c.Id == intId.Value && true )
                .FirstOrDefault();
        }
    }
}
