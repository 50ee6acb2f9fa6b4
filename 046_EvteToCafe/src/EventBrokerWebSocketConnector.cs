/*
 * Keeps one STOMP-over-WebSocket connection to the event broker and fans incoming messages out to
 * per-endpoint callbacks. Subscribe and Unsubscribe keep a map from endpoint to a combined
 * delegate. They call the STOMP client's Subscribe or Unsubscribe only when an endpoint gains its
 * first callback or loses its last. The constructor builds and connects the client at once; a
 * disconnect starts a retry loop that reconnects with a fresh authorization header, and the next
 * connect callback resubscribes every endpoint still in the map. A countdown event counts messages
 * being handled so Dispose can wait for them.
 */
namespace EvteTo.Cafe {
    using Cafe.Stomp;
    using WellaNor.Common.Tracking;
    using System;
    using System.Collections.Concurrent;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using EvteTo.Cafe.EventBrokerTypes;

    internal class EventBrokerWebSocketConnector : IEventBrokerConnector, IDisposable
    {
        /// <summary>
        /// Resolved against the REST client's base address in BuildStompClient.
        /// </summary>
        private const string StompAddress = "liveEvents/websocket";

        /// <summary>
        /// Serializes Subscribe, Unsubscribe and OnStompConnect so each map change and its matching
        /// STOMP call happen together; OnMessage reads the map without it, which the concurrent
        /// dictionary allows.
        /// </summary>
        private readonly object callbackMapLock = new object();
        /// <summary>
        /// Keyed by endpoint. OnMessage looks up the STOMP "subscription" header here, so a message
        /// is delivered only when that header equals the endpoint string given to Subscribe.
        /// </summary>
        private readonly ConcurrentDictionary<string, Action<EventObject>> messageCallbackMap = new ConcurrentDictionary<string, Action<EventObject>>();
        /// <summary>
        /// Starts at 1 so the count cannot reach zero while the connector is live. Each OnMessage
        /// adds one and signals it back, and Dispose removes the initial 1 and waits for the rest.
        /// </summary>
        private readonly CountdownEvent tasksSyncEvent = new CountdownEvent(1);

        private readonly StompClient stompClient;
        private readonly TimeSpan reconnectSleepTime;

        private readonly EventBrokerClient eventBrokerClient = null;

        /// <summary>
        /// Attempts since the last successful connect; StompReconnect increments it and
        /// OnStompConnect resets it to 0.
        /// </summary>
        private int reconnectCount = 0;

        /// <summary>
        /// True only between BuildStompClient and the first connect callback, telling
        /// OnStompConnect there is nothing to resubscribe yet.
        /// </summary>
        private bool firstConnect;

        public EventBrokerWebSocketConnector(EventBrokerClient client, TimeSpan reconnectSleepTime)
        {
            this.reconnectSleepTime = reconnectSleepTime;

            this.eventBrokerClient = client;
            // Building the client also connects it, so constructing the connector opens the
            // connection.
            this.stompClient = this.BuildStompClient();
        }

        /// <summary>
        /// Subscribes for STOMP subscription messages.
        /// </summary>
        public void Subscribe(SubscriptionObject subscription, Action<EventObject> action)
        {
            // A second action for an endpoint is combined into the multicast delegate without
            // another STOMP subscribe. Adding the same action twice makes it run twice per
            // message.
            lock (this.callbackMapLock)
            {
                var endpoint = subscription.Endpoint;
                Action<EventObject> opList;

                if (this.messageCallbackMap.TryGetValue(endpoint, out opList))
                {
                    this.messageCallbackMap[endpoint] = opList + action;
                }
                else
                {
                    this.messageCallbackMap[endpoint] = action;

                    this.stompClient.Subscribe(endpoint);
                    Logs.WriteDebugFormatted("[EventBrokerWebSocketConnector] subscribed for event topic at {0}", endpoint);
                }
            }
        }

        /// <summary>
        /// Unsubscribes from STOMP subscription messages.
        /// </summary>
        public void Unsubscribe(SubscriptionObject subscription, Action<EventObject> action)
        {
            // An unknown endpoint is ignored. Otherwise the action is removed once: any remainder
            // goes back into the map, and an empty result drops the endpoint and unsubscribes it
            // from STOMP. An action that was never added leaves the list unchanged.
            lock (this.callbackMapLock)
            {
                var endpoint = subscription.Endpoint;
                Action<EventObject> opList;

                if (this.messageCallbackMap.TryRemove(endpoint, out opList))
                {
                    var newOps = opList - action;
                    if (newOps != null)
                    {
                        this.messageCallbackMap[endpoint] = newOps;
                    }
                    else
                    {
                        this.stompClient.Unsubscribe(endpoint);
                        Logs.WriteDebugFormatted("[EventBrokerWebSocketConnector] unsubscribed from event topic at {0}", endpoint);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the STOMP client first, then releases the initial count and waits up to 10
        /// seconds for handlers still running in OnMessage before disposing the event.
        /// </summary>
        public void Dispose()
        {
            this.stompClient.Dispose();

            this.tasksSyncEvent.Signal();
            this.tasksSyncEvent.Wait(TimeSpan.FromSeconds(10));
            this.tasksSyncEvent.Dispose();
        }

        /// <summary>
        /// Handles STOMP ERROR messages.
        /// </summary>
        private static void OnError(StompMessage message)
        {
            Logs.WriteErrorFormatted("[EventBrokerWebSocketConnector] STOMP error received. Message: {0}", StompMessageSerializer.Serialize(message));
        }

        /// <summary>
        /// Handles STOMP subscription message.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnMessage(StompMessage message)
        {
            try
            {
                // Paired with the Signal in finally so Dispose counts this handler as in flight
                // until it returns.
                this.tasksSyncEvent.AddCount();

                string subscriptionId;
                if (message.Headers.TryGetValue("subscription", out subscriptionId))
                {
                    Action<EventObject> callback;
                    if (this.messageCallbackMap.TryGetValue(subscriptionId, out callback))
                    {
                        // Parse and callback exceptions are caught here and logged with their
                        // message only, so they never reach the STOMP client's message handler.
                        try
                        {
                            var eventObject = EventObject.FromJsonString(message.Body);
                            // Runs each combined action in turn; if one throws, the remaining
                            // actions for this message are skipped.
                            callback.Invoke(eventObject);
                        }
                        catch (Exception ex)
                        {
                            Logs.WriteErrorFormatted("[EventBrokerWebSocketConnector] Invoking subscription callback failed: {0}", ex.Message);
                        }
                    }
                    else
                    {
                        Logs.WriteErrorFormatted(
                            "[EventBrokerWebSocketConnector] No callback for subscription '{0}'. Skipping STOMP message. Message: {1}",
                            subscriptionId,
                            StompMessageSerializer.Serialize(message)
                            );
                    }
                }
                else
                {
                    Logs.WriteErrorFormatted(
                        "[EventBrokerWebSocketConnector] No subscription header, skipping STOMP message callback. Message: {0}",
                        StompMessageSerializer.Serialize(message)
                        );
                }
            }
            finally
            {
                this.tasksSyncEvent.Signal();
            }
        }

        /// <summary>
        /// Handles STOMP CONNECT message.
        /// </summary>
        private void OnStompConnect()
        {
            lock (this.callbackMapLock)
            {
                // On every connect after the first, each endpoint still in the map is subscribed
                // again to restore what the lost connection carried.
                if (!this.firstConnect)
                {
                    foreach (var subscription in this.messageCallbackMap.Keys)
                    {
                        Logs.WriteInfoFormatted("[EventBrokerWebSocketConnector] resubscribe for event topic at {0}", subscription);

                        this.stompClient.Subscribe(subscription);
                    }
                }

                // Runs on every connect, so the attempt counter restarts and any later connect
                // counts as a reconnect.
                this.reconnectCount = 0;
                this.firstConnect = false;
            }
        }

        /// <summary>
        /// Handles socket disconnect events aka STOMP disconnect.
        /// </summary>
        private async Task OnDisconnect()
        {
            Logs.WriteInfoFormatted("[EventBrokerWebSocketConnector] STOMP client was disconnected. reconnect: #{0}", this.reconnectCount);

            // Only reconnect when there is a subscription.
            if (this.messageCallbackMap.Count > 0)
            {
                await this.StompReconnect().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Loops until Connect returns without throwing. Each attempt waits reconnectSleepTime
        /// first: with 5 seconds and three failures, the fourth attempt starts about 20 seconds
        /// after the disconnect, with reconnectCount at 4.
        /// </summary>
        private async Task StompReconnect()
        {
            while (true)
            {
                try
                {
                    await Task.Delay(this.reconnectSleepTime).ConfigureAwait(false);
                    this.reconnectCount++;

                    // A new header is generated for each attempt instead of reusing the one from
                    // the first connect.
                    var authorizationHeader = this.eventBrokerClient.GenerateAuthorizationHeader(this.stompClient.Address);
                    this.stompClient.Connect(authorizationHeader);

                    break;
                }
                catch (AggregateException ex)
                {
                    // Only AggregateException is logged and retried; any other exception leaves
                    // the loop and propagates out of OnDisconnect. Each inner exception becomes
                    // one line carrying the attempt number.
                    StringBuilder errorBld = new StringBuilder();
                    foreach (var innerEx in ex.InnerExceptions)
                    {
                        errorBld.AppendLine(string.Format("Error occured on StompReconnect #{0} {1}", this.reconnectCount, innerEx));
                    }

                    string error = errorBld.ToString();
                    Logs.WriteException(error);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned by function")]
        private StompClient BuildStompClient()
        {
            // Under Uri(base, relative) resolution, a base path ending in a slash keeps its full
            // path and gets the relative path appended; without the slash its last segment is
            // replaced.
            var uri = new Uri(this.eventBrokerClient.RestClient.HttpClient.BaseAddress, EventBrokerWebSocketConnector.StompAddress);
            var client = new StompClient(uri);

            // Handlers are attached before Connect so events raised during Connect already reach
            // this instance.
            client.OnMessage = (msg) => this.OnMessage(msg);
            client.OnError = (msg) => EventBrokerWebSocketConnector.OnError(msg);
            client.OnStompConnect = () => this.OnStompConnect();
            client.OnSocketDisconnect = async () => await this.OnDisconnect().ConfigureAwait(false);

            // The header is built for the STOMP URI rather than for the REST base address.
            var authorizationHeader = this.eventBrokerClient.GenerateAuthorizationHeader(uri);

            // Set before Connect, which may deliver CONNECTED before it returns; OnStompConnect
            // reads it under the lock to skip resubscribing on the first connect.
            this.firstConnect = true;
            client.Connect(authorizationHeader);

            return client;
        }
    }
}
