using System;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents a DisplayIcon repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class DisplayIconRepository : BaseRepository<DisplayIcon, ManagementModelEntities>, IRepository<DisplayIcon>
    {
        public DisplayIconRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns a DisplayIcon given its id
        /// </summary>
        /// <param name="id">The id of the DisplayIcon</param>
        /// <returns>The DisplayIcon as a DisplayIcon type</returns>
        public override DisplayIcon GetById(object id)
        {
            // A non-Guid id, including a Guid passed as a string, returns null without a query to
            // the service.
            var guidId = id as Guid?;

            return (!guidId.HasValue) ? null :
                GetAll().Filter(a => a.DisplayIconId == guidId.Value)
                .FirstOrDefault();
        }
    }
}
