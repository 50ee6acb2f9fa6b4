namespace EvteTo.Cafe
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using WellaNor.Common.Tracking;
    using EvteTo.Cafe.ComponentRegistryTypes;
    using EvteTo.Cafe.ErrorTypes;
    using EvteTo.Cafe.EventBrokerTypes;

    /// <summary>
    ///     <para>The client for accessing the CAFE extensibility related services.</para>
    /// </summary>
    public sealed class EventBrokerClient : IDisposable
    {
        /// <summary>
        /// Events retrieval method.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Client side usage of method; no need to hide the type.")]
        public enum EventsRetrievalMethod
        {
            /// <summary>Web sockets.</summary>
            WebSockets,

            /// <summary>Polling.</summary>
            Polling
        }

        /// <summary>Service interface directly with the Event Broker.</summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Internal type instantiated by another EvteTo.CAFE class.")]
        [EndpointTypeId("com.evteto.csp.cafe.event.broker.api")]
        internal class EventBrokerRestClient : CafeServiceClientBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EventBrokerRestClient"/> class.
            /// </summary>
            /// <param name="factory">Factory used to build the client.</param>
            /// <param name="endpoint">Endpoint to which the client is connected.</param>
            /// <param name="user">Client initialized with some user information.</param>
            public EventBrokerRestClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
                : base(factory, endpoint, user)
            {
            }
        }

        private readonly ICafeServiceClientFactory factory;
        private Lazy<IEventBrokerConnector> connector;

        /// <summary>
        /// Nullable so that null can defer to the configured method and then to web sockets, but
        /// the constructor always stores Polling, so that fallback is never reached.
        /// </summary>
        private readonly EventsRetrievalMethod? connectorType;

        /// <summary>
        /// Settings are read once per process, on first use, and cached for all instances; later
        /// changes to the app settings are not seen.
        /// </summary>
        private static readonly Lazy<EventsRetrievalMethod?> configuredEventsRetrievalMethod =
            new Lazy<EventsRetrievalMethod?>(LoadEventsRetrievalMethodFromConfig);

        private static readonly Lazy<int?> configuredReconnectSleepTime =
            new Lazy<int?>(LoadReconnectSleepTimeFromConfig);

        private static readonly Lazy<int?> configuredPollingInterval =
            new Lazy<int?>(LoadPollingIntervalFromConfig);

        private static readonly Lazy<int?> configuredPollingMaxEvents =
            new Lazy<int?>(LoadPollingMaxEventsFromConfig);

        /// <summary>
        /// Initializes a new instance of the <see cref="EventBrokerClient"/> class.
        /// </summary>
        /// <param name="factory">Factory used to build the client.</param>
        public EventBrokerClient(ICafeServiceClientFactory factory)
            : this(factory, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventBrokerClient"/> class.
        /// </summary>
        /// <param name="factory">Factory used to build the client.</param>
        /// <param name="connectorType">Events retrieval method.</param>
        public EventBrokerClient(ICafeServiceClientFactory factory, EventsRetrievalMethod? connectorType)
        {
            this.factory = factory;
            this.connectorType = connectorType;
            // Whatever was passed in is overwritten here, so every instance polls; the argument
            // never reaches RetrievalMethod, and neither does the RetrievalMethod app setting.
            this.connectorType = EventsRetrievalMethod.Polling;
            // Lazy so that no connector, and no polling or socket work, starts until the first
            // Subscribe or Unsubscribe call.
            connector = new Lazy<IEventBrokerConnector>(CreateConnector);
        }

        /// <summary>Gets the connection method to the Event Broker service.</summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Design-time API (reasonably) constant.")]
        public EventsRetrievalMethod RetrievalMethod => connectorType ?? configuredEventsRetrievalMethod.Value ?? EventsRetrievalMethod.WebSockets;

        /// <summary>Gets the Rest client used to communicate with the Event Broker service.</summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", Justification = "k", MessageId = "k")]
        internal EventBrokerRestClient RestClient => factory.Create<EventBrokerRestClient>();

        /// <summary>
        /// Creates a Event.
        /// </summary>
        /// <param name="eventObject">The Event to be created</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to create a new Event.</exception>
        /// <returns>The created Event Id</returns>
        public async Task<Guid> CreateEvent(EventObject eventObject)
        {
            // The format string has no placeholder, so the Id is ignored and the path is always
            // "events"; the server assigns the new id.
            var eventUri = new Uri(string.Format(CultureInfo.InvariantCulture, "events", eventObject.Id), UriKind.Relative);

            var compensationServiceUri = await RestClient.CreateResource(eventUri, eventObject).ConfigureAwait(false);
            // A null location gives Guid.Empty instead of an exception, so callers must check for
            // it.
            if (compensationServiceUri == null)
            {
                return Guid.Empty;
            }

            // The id is taken as the last path segment of the returned location, for example
            // ".../events/3f2a..." gives "3f2a...". The Guid constructor throws if that segment is
            // not a GUID or ends with a slash.
            var newEventId = compensationServiceUri.Segments.Last();
            return new Guid(newEventId);
        }

        /// <summary>
        /// Sends a Reply Event.
        /// </summary>
        /// <param name="replyEventObject">The event to be sent</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to create a new Event.</exception>
        public async Task SendReplyEvent(ReplyEventObject replyEventObject)
        {
            // The reply goes under the original event's id, for example "events/{id}/reply".
            var replyEventUri = new Uri(string.Format(CultureInfo.InvariantCulture, "events/{0}/reply", replyEventObject.OriginEventId), UriKind.Relative);

            await RestClient.CreateResource(replyEventUri, replyEventObject).ConfigureAwait(false);
        }

        /// <summary>
        ///     <para>Gets an Event by ID.</para>
        /// </summary>
        /// <param name="eventId">The Event ID.</param>
        /// <returns>Tthe requested Event.</returns>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to get the Event.</exception>
        public async Task<EventObject> GetEvent(Guid eventId)
        {
            var eventUri = new Uri(string.Format(CultureInfo.InvariantCulture, "events/{0}", eventId), UriKind.Relative);

            return await RestClient.GetResourceOrDefault<EventObject>(eventUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists all available Events for a given type.
        /// </summary>
        /// <returns>The list of all Events for the given type.</returns>
        /// <exception cref="CafeServiceException">Thrown when server side cannot list the events.</exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic definition allowed here.")]
        public async Task<IEnumerable<EventObject>> ListAllEventsForEventType(object eventType)
        {
            // eventType is formatted with ToString under the invariant culture, so any object is
            // accepted and null gives an empty segment.
            var eventTypesUri = new Uri(string.Format(CultureInfo.InvariantCulture, "events/types/{0}", eventType), UriKind.Relative);

            return await RestClient.GetPagedResource<EventObject>(eventTypesUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists all available Events for a given subscription ID.
        /// </summary>
        /// <param name="subscriptionId">Subscription ID.</param>
        /// <param name="maxEvents">Max events for listing.</param>
        /// <returns>The list of all Events with given subscription ID</returns>
        /// <exception cref="CafeServiceException">Thrown when server side cannot list the events.</exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic definition allowed here.")]
        public async Task<IEnumerable<EventObject>> GetAllEventsForSubscription(
            string subscriptionId, int maxEvents)
        {
            // maxEvents goes straight into the path, for example "subscriptions/abc/poll/256".
            var subscriptionPollUri = new Uri(
                                    string.Format(CultureInfo.InvariantCulture, "subscriptions/{0}/poll/{1}", subscriptionId, maxEvents),
                                    UriKind.Relative);

            return await RestClient.GetResourceOrDefault<List<EventObject>>(subscriptionPollUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Create or update an Event Topic.
        /// </summary>
        /// <param name="eventTopic">The Event Topic</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to create a new Event Topic.</exception>
        /// <returns>The created Event Topic Id</returns>
        public async Task<string> CreateOrUpdateEventTopic(EventTopicObject eventTopic)
        {
            // Like CreateEvent, the Id is not placed in the path. Unlike CreateEvent, a null
            // location is not checked and throws here.
            var topicsUri = new Uri(string.Format(CultureInfo.InvariantCulture, "topics/", eventTopic.Id), UriKind.Relative);

            var createResourceUri = await RestClient.CreateResource(topicsUri, eventTopic).ConfigureAwait(false);

            // The topic id is returned as raw segment text, with no GUID parsing.
            return createResourceUri.Segments.Last();
        }

        /// <summary>
        /// Gets the Event Topic whose Id is provided.
        /// </summary>
        /// <param name="eventTopicId">The Id of the Event Topic being searched for.</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to get the Event Topic.</exception>
        /// <returns>The requested Event Topic.</returns>
        public async Task<EventTopicObject> GetEventTopic(string eventTopicId)
        {
            var topicsUri = new Uri(string.Format(CultureInfo.InvariantCulture, "topics/{0}", eventTopicId), UriKind.Relative);

            return await RestClient.GetResourceOrDefault<EventTopicObject>(topicsUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the list of all Event Topics available in the system.
        /// </summary>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to get the Event Topics.</exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic definition allowed here.")]
        public async Task<IEnumerable<EventTopicObject>> ListAllEventTopics()
        {
            var topicsUri = new Uri("topics/", UriKind.Relative);

            return await RestClient.GetPagedResource<EventTopicObject>(topicsUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the Event Topic whose Id is provided.
        /// </summary>
        /// <param name="eventTopicId">The Id of the Event Topic being deleted.</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to delete the Event Topic.</exception>
        /// <returns>True if we were able to delete the event topic; false otherwise.</returns>
        public async Task<bool> DeleteEventTopic(string eventTopicId)
        {
            var topicsUri = new Uri(string.Format(CultureInfo.InvariantCulture, "topics/{0}", eventTopicId), UriKind.Relative);

            return await RestClient.DeleteResource(topicsUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates the Subscription Spec
        /// </summary>
        /// <param name="subscriptionSpec">The subscription</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to create a Subscription.</exception>
        /// <returns>The created subscription instance.</returns>
        public async Task<SubscriptionObject> CreateSubscription(SubscriptionSpecObject subscriptionSpec)
        {
            var subscriptionsUri = new Uri(string.Format(CultureInfo.InvariantCulture, "subscriptions/"), UriKind.Relative);

            var compensationServiceUri = await RestClient.CreateResource(subscriptionsUri, subscriptionSpec).ConfigureAwait(false);
            // A null location throws here, and nothing is returned for it.
            var subscriptionId = compensationServiceUri.Segments.Last();
            // The subscription is read back after creation to return the server's full object,
            // which costs a second request; GetResourceOrDefault may give null if it cannot be
            // read yet.
            var createdSubscription = await GetSubscription(subscriptionId).ConfigureAwait(false);

            return createdSubscription;
        }

        /// <summary>
        /// Gets the subscription whose Id is provided.
        /// </summary>
        /// <param name="subscriptionId">The Id of the subscription.</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to get the Subscription.</exception>
        /// <returns>The requested Subscription object.</returns>
        public async Task<SubscriptionObject> GetSubscription(string subscriptionId)
        {
            var subscriptionsUri = new Uri(string.Format(CultureInfo.InvariantCulture, "subscriptions/{0}", subscriptionId), UriKind.Relative);

            return await RestClient.GetResourceOrDefault<SubscriptionObject>(subscriptionsUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the list of all Subscriptions available in the system.
        /// </summary>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to get the Subscriptions.</exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic definition allowed here.")]
        public async Task<IEnumerable<SubscriptionObject>> ListAllSubscriptions()
        {
            var subscriptionsUri = new Uri("subscriptions/", UriKind.Relative);

            return await RestClient.GetPagedResource<SubscriptionObject>(subscriptionsUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the Subscription whose Id is provided.
        /// </summary>
        /// <param name="subscriptionId">The Id of the Subscription being deleted.</param>
        /// <exception cref="CafeServiceException">Thrown when server side is not able to delete the Subscription.</exception>
        /// <returns>True if we were able to delete the subscription; false otherwise.</returns>
        public async Task<bool> DeleteSubscription(string subscriptionId)
        {
            var subscriptionsUri = new Uri(string.Format(CultureInfo.InvariantCulture, "subscriptions/{0}", subscriptionId), UriKind.Relative);

            return await RestClient.DeleteResource(subscriptionsUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Subscribes to iAPI Service notification provided
        /// </summary>
        /// <param name="subscription">Subscription object.</param>
        /// <param name="action">Action that should be take when a event is received.</param>
        public void Subscribe(SubscriptionObject subscription, Action<EventObject> action)
        {
            connector.Value.Subscribe(subscription, action);
        }

        /// <summary>
        /// Unsubscribes to iAPI Service notification provided.
        /// </summary>
        /// <param name="subscription">Subscription object.</param>
        /// <param name="action">Action that should no longer be processed.</param>
        public void Unsubscribe(SubscriptionObject subscription, Action<EventObject> action)
        {
            connector.Value.Unsubscribe(subscription, action);
        }

        /// <summary>
        /// Resets all existing subscriptions.
        /// </summary>
        public void ResetAllSubscriptions()
        {
            // Reading Value here creates a connector if none existed yet, only to dispose it at
            // once. Existing handlers are dropped; callers must subscribe again on the new
            // connector.
            connector.Value.Dispose();
            // A fresh Lazy means the next Subscribe builds a new connector, reading the cached
            // config values again.
            connector = new Lazy<IEventBrokerConnector>(CreateConnector);
        }

        /// <summary>
        /// Disposes any active subscription.
        /// </summary>
        public void Dispose()
        {
            // Checking IsValueCreated avoids creating a connector just to dispose it when nothing
            // was ever subscribed.
            if (connector.IsValueCreated)
            {
                connector.Value.Dispose();
            }
        }

        /// <summary>
        /// Helper to generate login headers.
        /// </summary>
        /// <param name="address">Full address of the CAFE endpoint.</param>
        /// <returns>Complete authorization header for the provided address.</returns>
        internal AuthenticationHeaderValue GenerateAuthorizationHeader(Uri address)
        {
            // The header is always signed as a GET for the address's path and query with no body,
            // so it only fits GET requests to that exact address.
            return AuthorizationHeaderFactory.BuildAuthorizationHeader(HttpMethod.Get.Method, address, address.PathAndQuery, null, RestClient.SecurityToken);
        }

        private static int? LoadReconnectSleepTimeFromConfig()
        {
            int timeoutMs;
            // A missing key gives null, which TryParse rejects, so absence and bad text both yield
            // null. Zero is accepted; only negatives are refused.
            if (!int.TryParse(ConfigurationManager.AppSettings["Extensibility.Client.ReconnectSleepTime"], NumberStyles.Number, CultureInfo.InvariantCulture, out timeoutMs) || timeoutMs < 0)
            {
                return null;
            }

            return timeoutMs;
        }

        private static int? LoadPollingIntervalFromConfig()
        {
            int interval;
            if (!int.TryParse(ConfigurationManager.AppSettings["Extensibility.Client.PollingInterval"], NumberStyles.Number, CultureInfo.InvariantCulture, out interval) || interval < 0)
            {
                return null;
            }

            return interval;
        }

        private static int? LoadPollingMaxEventsFromConfig()
        {
            int maxEvents;
            if (!int.TryParse(ConfigurationManager.AppSettings["Extensibility.Client.PollingMaxEvents"], NumberStyles.Number, CultureInfo.InvariantCulture, out maxEvents) || maxEvents < 0)
            {
                return null;
            }

            return maxEvents;
        }

        private static EventsRetrievalMethod? LoadEventsRetrievalMethodFromConfig()
        {
            EventsRetrievalMethod type;
            // Parsing ignores case, so "polling" or "WEBSOCKETS" both match. Numeric strings also
            // parse, even ones outside the defined values.
            return Enum.TryParse(ConfigurationManager.AppSettings["Extensibility.Client.RetrievalMethod"], true, out type) ? type : (EventsRetrievalMethod?)null;
        }

        private IEventBrokerConnector CreateConnector()
        {
            // With connectorType always Polling, only the first case runs in practice; the default
            // branch serves any other value.
            switch (RetrievalMethod)
            {
                case EventsRetrievalMethod.Polling:
                    Logs.WriteDebugFormatted("[EventBrokerClient] Initializing with EventBrokerRestConnector");
                    return new EventBrokerRestConnector(
                        this,
                        TimeSpan.FromMilliseconds(configuredPollingInterval.Value ?? 2000),
                    configuredPollingMaxEvents.Value ?? 256);

                default:
                    Logs.WriteDebugFormatted("[EventBrokerClient] Initializing with EventBrokerWebSocketConnector");
                    // Web sockets wait 15000 ms before reconnecting when no valid reconnect
                    // setting is found.
                    return new EventBrokerWebSocketConnector(this, TimeSpan.FromMilliseconds(configuredReconnectSleepTime.Value ?? 15000));
            }
        }
    }
}
