/*
 * Each audit write builds one AuditLogItem, adds any given properties linked to it, and saves them
 * all with a single SaveChanges on a new tracking model context. The tracking source id is held in
 * one static field shared by all callers; Initialize sets it, and otherwise GetSourceId fills it
 * from configuration the first time an item is built.
 */
using System;
using System.Collections.Generic;
using WellaNor.Repository.TrackingModel;

namespace WellaNor.Repository.Tracking
{
    /// <summary>
    /// Writes audit log items (an action code, a message, the user and the entity acted on) to the
    /// repository tracking model. The tracking source is the one given to Initialize, else the
    /// appSettings entry TrackingSourceId.
    /// </summary>
    public static class RepoAuditing
    {
        /// <summary>
        /// Zero until set; zero or a negative value is treated as not initialized by GetSourceId.
        /// </summary>
        private static short sourceId;

        public static void Initialize(short trackingSourceId)
        {
            sourceId = trackingSourceId;
        }

        public static void WriteAction(int actionId, string message, string userName, string entityInstanceId, string entityInstanceName, string entityName)
        {
            // Passes Guid.Empty and no properties, so the saved item has a null GroupId and no
            // property rows.
            WriteAction(actionId, message, userName, entityInstanceId, entityInstanceName, entityName, Guid.Empty, null);
        }

        /// <summary>
        /// A failed write is logged and not thrown, so the audited action itself goes on.
        /// </summary>
        public static void WriteAction(int actionId, string message, string userName, string entityInstanceId, string entityInstanceName, string entityName,
            Guid? groupId, IEnumerable<AuditLogItemProperty> properties)
        {
            try
            {
                // A new context per call, so no tracked objects carry over from earlier writes.
                var trackingModelContext = ModelContextFactory.CreateModelContext<TrackingModelEntities>();
                // GetSourceId runs inside this initializer, so its exception is caught by the
                // handler below like any other failure.
                var item = new AuditLogItem
                {
                    TrackingSourceId = GetSourceId(),
                    AuditModuleActionId = actionId,
                    LogDatetimeUtc = DateTime.UtcNow,
                    LogDatetimeLocal = DateTime.Now,
                    UserName = userName,
                    Message = message,
                    EntityInstanceId = entityInstanceId,
                    EntityInstanceName = entityInstanceName,
                    EntityName = entityName,
                    GroupId = groupId == Guid.Empty ? (Guid?)null : groupId,
                };
                // The item is added before its properties so that SetLink below links tracked
                // objects of the same context.
                trackingModelContext.AddToAuditLogItems(item);

                if (properties != null)
                {
                    foreach (var property in properties)
                    {
                        trackingModelContext.AddToAuditLogItemProperties(property);
                        // Points each property's AuditLogItem at the new item, so the saved
                        // property rows refer to it.
                        trackingModelContext.SetLink(property, p => p.AuditLogItem, item);
                    }
                }

                // One call sends the item and all its properties together.
                trackingModelContext.SaveChanges();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the audit entry is lost but the caller
                // sees no error.
                Common.Tracking.Logs.WriteException("Error occurred writing to the repository audit log", ex);
            }
        }

        private static int GetSourceId()
        {
            short configured;
            // Configuration is read only while no positive id is held; once a valid id is parsed
            // it is kept, so later changes to the setting are not picked up. A missing or
            // non-numeric entry fails TryParse and leaves the field as it was.
            if (sourceId <= 0 && short.TryParse(System.Configuration.ConfigurationManager.AppSettings["TrackingSourceId"], out configured))
            {
                sourceId = configured;
            }

            // A configured value of 0 or below parses but still ends here; for example "0" leaves
            // sourceId at 0 and raises NotInitializedException.
            if (sourceId <= 0)
            {
                throw new Common.Tracking.NotInitializedException("Repository auditing not initialized. Call Initialize at startup or set TrackingSourceId.");
            }

            return sourceId;
        }
    }
}
