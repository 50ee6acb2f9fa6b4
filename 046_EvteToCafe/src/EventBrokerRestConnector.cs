/*
 * Polls an event broker on a background loop and hands each fetched event to the callbacks
 * registered for its subscription id. Subscribe and Unsubscribe add or remove delegates in a
 * concurrent map that the polling loop reads on every pass, so callers can change subscriptions
 * while polling runs. Each pass fetches events for every subscription with a non-null callback at
 * the same time, then invokes the callback once per event in parallel, then waits the polling
 * interval. Dispose cancels the shared token and waits for the loop to end, treating task
 * cancellation as a normal stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using WellaNor.Common.Tracking;
using DistributedTracing = WellaNor.Common.Tracking.DistributedTracing;
using EvteTo.Cafe.EventBrokerTypes;

namespace EvteTo.Cafe
{
    internal class EventBrokerRestConnector : IEventBrokerConnector
    {
        private readonly CancellationTokenSource cts;
        private readonly Task pollingLoop;
        private readonly TimeSpan pollingInterval;
        private readonly int maxEvents;

        private readonly EventBrokerClient eventBrokerClient;
        /// <summary>
        /// Keyed by subscription id. Each value is a multicast delegate holding every callback for
        /// that subscription, or null once all of them have been removed.
        /// </summary>
        private ConcurrentDictionary<string, Action<EventObject>> subscriptionCallbackMap = new ConcurrentDictionary<string, Action<EventObject>>();

        public EventBrokerRestConnector(EventBrokerClient client, TimeSpan pollingInterval, int maxEvents)
        {
            cts = new CancellationTokenSource();
            // The loop starts as soon as the connector is constructed and runs until Dispose
            // cancels this token.
            pollingLoop = Task.Run(PollForEvents, cts.Token);

            this.eventBrokerClient = client;
            this.pollingInterval = pollingInterval;
            this.maxEvents = maxEvents;
        }

        public void Subscribe(SubscriptionObject subscription, Action<EventObject> action)
        {
            // A second callback for the same id is chained onto the existing delegate instead of
            // replacing it, so both run for each event.
            this.subscriptionCallbackMap.AddOrUpdate(subscription.Id, action, (k, obj) =>
            {
                return (Action<EventObject>) Delegate.Combine(obj, action);
            });
            Logs.WriteDebugFormatted("[EventBrokerRestConnector] subscribed for event topic at {0}", subscription.Id);
        }

        public void Unsubscribe(SubscriptionObject subscription, Action<EventObject> action)
        {
            // Unsubscribing an unknown id stores a null entry. Removing the last callback also
            // leaves null, because Delegate.Remove returns null in that case. The polling loop
            // skips such entries.
            this.subscriptionCallbackMap.AddOrUpdate(subscription.Id, (Action<EventObject>) null,
                (id, oldVal) => { return (Action<EventObject>) Delegate.Remove(oldVal, action); });
            Logs.WriteDebugFormatted("[EventBrokerRestConnector] unsubscribed from event topic at {0}", subscription.Id);
        }

        public void Dispose()
        {
            try
            {
                cts.Cancel();
                // Waiting raises the loop's TaskCanceledException from Task.Delay, wrapped in an
                // AggregateException. Handle swallows only that type and rethrows anything else.
                pollingLoop.Wait();
            }
            catch (AggregateException e)
            {
                e.Handle(ex => ex is TaskCanceledException);
            }
            finally
            {
                cts.Dispose();
            }
        }

        private async Task PollForEvents()
        {
            var cancelToken = cts.Token;
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    // Tags every log line of one pass with the current tick count in hex. For
                    // example, 255 ticks gives "FF".
                    var pollingIterationId = DateTime.Now.Ticks.ToString("X");

                    var stopWatch = new Stopwatch();
                    stopWatch.Start();
                    var startMessage = string.Format(EvteToCafeStrings.EventBrokerStartProcessingEvents, pollingIterationId);
                    Logs.WriteTrace(startMessage);
                    // Awaits all subscriptions together, so a pass lasts as long as its slowest
                    // fetch. Errors inside each fetch are logged there and do not fail the pass.
                    await Task.WhenAll(subscriptionCallbackMap.Where(kv => kv.Value != null)
                        .Select(subCallback => ProcessEventsForSubCallBack(subCallback, pollingIterationId))
                        .ToList());
                    stopWatch.Stop();
                    var endMessage = string.Format(EvteToCafeStrings.EventBrokerStartedProcessingEvents, stopWatch.ElapsedMilliseconds, pollingIterationId);
                    Logs.WriteTrace(endMessage);
                }
                catch (Exception ex)
                {
                    // A failing pass is logged, and the loop carries on after the usual delay.
                    Logs.WriteException(EvteToCafeStrings.EventBrokerErrorStartingProcessingEvents, ex);
                }

                // If cancellation happens during this delay, the delay throws and the loop ends.
                // This is how Dispose stops it.
                await Task.Delay(pollingInterval, cancelToken);
            }
        }

        private async Task ProcessEventsForSubCallBack(KeyValuePair<string, Action<EventObject>> subCallback, string pollingIterationId)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var startMessage = string.Format(EvteToCafeStrings.EventBrokerStartProcessingSubCallback, subCallback.Key, pollingIterationId);
            Logs.WriteTrace(startMessage);
            try
            {
                // At most maxEvents are requested for each subscription on each pass.
                var events = await eventBrokerClient.GetAllEventsForSubscription(subCallback.Key, maxEvents);

                if (events != null)
                {
                    // Events run in parallel, so one subscription's callback may be called
                    // concurrently, and the order of events is not kept.
                    Parallel.ForEach(events, evt =>
                    {
                        try
                        {
                            if (evt.Headers != null)
                            {
                                var traceId = evt.Headers.GetFirstOrDefault<string>("traceId");
                                // Creates the trace context from the event's traceId header before
                                // the callback runs.
                                DistributedTracing.TraceContextProvider.Create(traceId);
                            }

                            subCallback.Value.Invoke(evt);
                        }
                        catch (Exception ex)
                        {
                            var errorMessage = string.Format(EvteToCafeStrings.EventBrokerErrorHandlingEvent, evt.Id, evt.EventTopicId, evt.CorrelationId, pollingIterationId);
                            Logs.WriteException(errorMessage, ex);
                        }
                    });
                }
                else
                {
                    var traceMessage = string.Format(EvteToCafeStrings.EventBrokerNoEventsReturnedForSubscription, subCallback.Key, pollingIterationId);
                    Logs.WriteTrace(traceMessage);
                }
            }
            catch (Exception ex)
            {
                var errorMessage = string.Format(EvteToCafeStrings.EventBrokerExceptionObtainingEventsForSubscription, subCallback.Key, pollingIterationId);
                Logs.WriteException(errorMessage, ex);
            }

            stopWatch.Stop();
            var endMessage = string.Format(EvteToCafeStrings.EventBrokerCompletedProcessingSubCallback, subCallback.Key, stopWatch.ElapsedMilliseconds, pollingIterationId);
            Logs.WriteTrace(endMessage);
        }
    }
}
