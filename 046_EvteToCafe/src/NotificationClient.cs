/*
 * Wraps a notification REST API as typed async calls. Each method builds a relative URI from
 * tenant, notification or scenario identifiers, formatted with invariant culture, and passes it to
 * a base-class helper that creates, gets, pages, puts or deletes the resource. The client keeps no
 * state of its own: the factory, endpoint and security context go straight to the base
 * constructor. Creating and fetching a notification is scoped by tenant, while delivery status,
 * responses and scenarios are addressed by identifier alone.
 */
namespace EvteTo.Cafe
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    using EvteTo.Cafe.NotificationTypes;

    [EndpointTypeId("com.evteto.csp.cafe.notification.api")]
    public class NotificationClient : CafeServiceClientBase
    {
        public NotificationClient(ICafeServiceClientFactory factory, ComponentRegistryTypes.Endpoint endpoint,
            SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        public async Task<System.Guid> CreateNotification(string tenantId, Notification notificationObject)
        {
            // The tenant id is inserted as given, so "t1" yields
            // notifications/tenants/t1/notifications.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, @"notifications/tenants/{0}/notifications", tenantId), UriKind.Relative);
            var location = await this.CreateResource(uri, notificationObject).ConfigureAwait(false);
            // The new id is read from the last segment of the returned location, for example
            // ".../notifications/3f2504e0-4f89-11d3-9a0c-0305e82c3301". If that segment is not a
            // Guid, the constructor throws FormatException.
            return new System.Guid(location.Segments.Last());
        }

        public async Task<Notification> GetNotification(string tenantId, System.Guid notificationId)
        {
            // A Guid formats in its hyphenated 36-character form here, matching the segment that
            // CreateNotification parses.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, @"notifications/tenants/{0}/notifications/{1}", tenantId, notificationId), UriKind.Relative);
            return await this.GetResourceOrDefault<Notification>(uri).ConfigureAwait(false);
        }

        public async Task<NotificationDeliveryStatus> GetNotificationMessageDeliveryStatus(System.Guid notificationId)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, @"notifications/{0}/deliverystatus",
                notificationId), UriKind.Relative);
            return await this.GetResourceOrDefault<NotificationDeliveryStatus>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// The suppressed rule concerns the nested generic return type, a Task of IEnumerable.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<System.Collections.Generic.IEnumerable<InboundNotification>> GetInboundNotifications(System.Guid notificationId)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, @"notifications/{0}/responses", notificationId), UriKind.Relative);
            return await this.GetPagedResource<InboundNotification>(uri, null).ConfigureAwait(false);
        }
        
        public async Task<bool> UpdateOrCreateNotificationScenario(NotificationScenario scenarioObject)
        {
            // The URI takes its id from the scenario itself, so the path and body name the same
            // scenario. A null scenario throws before any request is made.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, @"notifications/scenarios/{0}", scenarioObject.Id), UriKind.Relative);
            return await this.PutResource(uri, scenarioObject).ConfigureAwait(false);
        }

        public async Task<bool> DeleteNotificationScenario(string notificationScenarioId)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "notifications/scenarios/{0}", notificationScenarioId), UriKind.Relative);
            return await this.DeleteResource(uri).ConfigureAwait(false);
        }

        public async Task<NotificationScenario> GetNotificationScenario(string notificationScenarioId)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, @"notifications/scenarios/{0}", notificationScenarioId), UriKind.Relative);
            return await this.GetResourceOrDefault<NotificationScenario>(uri).ConfigureAwait(false);
        }
    }
}
