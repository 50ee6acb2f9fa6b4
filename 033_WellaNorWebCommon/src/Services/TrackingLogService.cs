/*
 * Gives read-only access to tracking and audit log items through the injected session factory.
 * Each method opens a new session, then returns either the repository's full collection or one
 * item by id.
 */
using WellaNor.Repository.TrackingModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;

namespace WellaNor.Web.Common.Services
{
    public class TrackingLogService : ITrackingLogService
    {
        public TrackingLogService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Returns the repository's server-backed collection without applying any filtering.
        /// </summary>
        public virtual IServerBackedCollection<TrackingLogItem> GetAllTrackingLogItems()
        {
            var session = SessionFactory.CreateSession();
            return session.GetRepository<TrackingLogItem>().GetAll();
        }

        /// <summary>
        /// Looks up a single item by id through the repository's GetById.
        /// </summary>
        public virtual TrackingLogItem GetTrackingLogItem(int itemId)
        {
            var session = SessionFactory.CreateSession();
            return session.GetRepository<TrackingLogItem>().GetById(itemId);
        }

        public virtual IServerBackedCollection<AuditLogItem> GetAllAuditLogItems()
        {
            var session = SessionFactory.CreateSession();
            return session.GetRepository<AuditLogItem>().GetAll();
        }

        public virtual AuditLogItem GetAuditLogItem(int itemId)
        {
            var session = SessionFactory.CreateSession();
            return session.GetRepository<AuditLogItem>().GetById(itemId);
        }
    }
}
