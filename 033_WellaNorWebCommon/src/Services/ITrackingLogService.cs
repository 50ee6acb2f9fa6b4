/*
 * Read-only contract for the tracking and audit logs: each log offers its whole list as a
 * server-backed collection and a single item by its integer id.
 */
using WellaNor.Repository.TrackingModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Reads the tracking and audit logs.
    /// </summary>
    public interface ITrackingLogService
    {
        IServerBackedCollection<TrackingLogItem> GetAllTrackingLogItems();
        TrackingLogItem GetTrackingLogItem(int itemId);
        IServerBackedCollection<AuditLogItem> GetAllAuditLogItems();
        AuditLogItem GetAuditLogItem(int itemId);
    }
}
