using System;
using EvteTo.Cafe.EventBrokerTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Describes an object that can maintain a client-side subscription to a broker server.
    /// </summary>
    internal interface IEventBrokerConnector : IDisposable
    {
        /// <summary>
        /// Subscribe and Unsubscribe take the same subscription and action pair, so pass the same
        /// delegate instance to remove a handler.
        /// </summary>
        void Subscribe(SubscriptionObject subscription, Action<EventObject> action);
        /// <summary>
        /// Removes the handler that was added with the same subscription and action.
        /// </summary>
        void Unsubscribe(SubscriptionObject subscription, Action<EventObject> action);
    } 
}
