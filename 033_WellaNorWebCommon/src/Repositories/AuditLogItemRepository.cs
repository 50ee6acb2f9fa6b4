/*
 * Reads audit log items from the tracking model context, expanding each item's tracking source,
 * module action and properties; GetById reuses GetAll, so a single item carries the same
 * expansions.
 */
using System.Linq;
using WellaNor.Repository.TrackingModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class AuditLogItemRepository : BaseRepository<AuditLogItem, TrackingModelEntities>
    {
        public AuditLogItemRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<AuditLogItem> GetAll()
        {
            var query = Context.AuditLogItems;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(a => a.TrackingSource)
                .Expand(a => a.AuditModuleAction)
                .Expand(a => a.AuditLogItemProperties);
        }

        public override AuditLogItem GetById(object id)
        {
            // Only a boxed int matches here; a long such as 5L or the string "5" becomes null.
            var intId = id as int?;
            if (intId == null)
            {
                return null;
            }

            return GetAll().Filter(t => t.Id == intId.Value).FirstOrDefault();
        }
    }
}
