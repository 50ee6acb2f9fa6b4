using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents a GlobalProfileProperty repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class GlobalProfilePropertyRepository : BaseRepository<GlobalProfileProperty, ManagementModelEntities>, IRepository<GlobalProfileProperty>
    {
        public GlobalProfilePropertyRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns a GlobalProfileProperty given its id
        /// </summary>
        /// <param name="id">The id of the GlobalProfileProperty</param>
        /// <returns>The GlobalProfileProperty as a GlobalProfileProperty type</returns>
        public override GlobalProfileProperty GetById(object id)
        {
            // A non-int id, including an int passed as a string or long, returns null without a
            // query.
            var intId = id as int?;

            if( intId == null )
            {
                return null;
            }

            return GetAll()
                .Filter( hp => hp.Id == intId.Value )
                .FirstOrDefault();
        }
    }
}
