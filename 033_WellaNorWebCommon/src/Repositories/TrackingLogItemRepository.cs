/*
 * Reads tracking log items from the tracking model context with their source and category
 * expanded; GetById filters that same collection, so lookups get both expansions.
 */
using System.Linq;
using WellaNor.Repository.TrackingModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class TrackingLogItemRepository : BaseRepository<TrackingLogItem, TrackingModelEntities>
    {
        public TrackingLogItemRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<TrackingLogItem> GetAll()
        {
            var query = Context.TrackingLogItems;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(t => t.TrackingSource)
                .Expand(t => t.TrackingCategory);
        }

        public override TrackingLogItem GetById(object id)
        {
            // An id of boxed int 7 filters on Id == 7; any other type, or null, returns null.
            var intId = id as int?;
            if (intId == null)
            {
                return null;
            }

            return GetAll().Filter(t => t.Id == intId.Value).FirstOrDefault();
        }
    }
}
