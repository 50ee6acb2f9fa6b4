using System;
using WellaNor.Common.Tasks;

namespace WellaNor.Common
{
    /// <summary>Helper methods to support common event handler patterns.</summary>
    internal static class EventHelpers
    {
        /// <summary>Invokes a potentially null event handler.</summary>
        /// <typeparam name="T">The type of the event handler's arguments.</typeparam>
        /// <param name="eventHandler">The potentialy null event handler.</param>
        /// <param name="sender">The object reporting the event.</param>
        /// <param name="eventArgs">The event's information.</param>
        public static void FireEvent<T>(
            this EventHandler<T> eventHandler,
            object sender,
            T eventArgs)
            where T : EventArgs
        {
            // With no subscribers an event handler is null, and invoking it would throw
            // NullReferenceException.
            if (eventHandler != null)
            {
                // The handler is invoked on the calling thread, and any exception from a
                // subscriber reaches the caller.
                eventHandler(sender, eventArgs);
            }
        }
    }
}
