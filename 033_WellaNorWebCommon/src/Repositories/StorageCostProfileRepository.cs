/*
 * Looks up a storage cost profile by Guid Id through the base class's GetAll.
 */
using System;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Repositories
{
    public class StorageCostProfileRepository : BaseRepository<StorageCostProfile, ManagementModelEntities>, IRepository<StorageCostProfile>
    {
        public StorageCostProfileRepository(IBusinessSession session) : base(session) { }

        public override StorageCostProfile GetById(object id)
        {
            // Only a boxed Guid passes; a Guid string or an int yields null and GetAll is never
            // called.
            var guidId = id as Guid?;
            if (guidId == null)
            {
                return null;
            }

            return GetAll().Filter(c => c.Id == guidId.Value).FirstOrDefault();
        }
    }
}
