using System;
using System.Runtime.Remoting.Messaging;
using WellaNor.Common.Constants.DistributedTracing;

namespace WellaNor.Common.Tracking.DistributedTracing
{
    /// <summary>
    /// The distributed tracing context of the current logical thread (it flows into tasks and async
    /// calls): the root trace id carried across services in the trace-id header, and an id of this
    /// service's own part of the trace.
    /// </summary>
    public static class TraceContextProvider
    {
        /// <summary>
        /// Starts a context under the given root trace id (a new one when it is empty) with a new
        /// current id.
        /// </summary>
        public static void Create(string traceId)
        {
            var root = string.IsNullOrEmpty(traceId) ? Guid.NewGuid().ToString("N") : traceId;
            CallContext.LogicalSetData(ConstDistributedTracing.ContextKeyName, new TraceContext(root, Guid.NewGuid().ToString("N")));
        }

        /// <summary>The root trace id, or null when no context was created.</summary>
        public static string RootTraceId()
        {
            var context = Current;
            return context == null ? null : context.RootId;
        }

        /// <summary>The current trace id, or null when no context was created.</summary>
        public static string CurrentTraceId()
        {
            var context = Current;
            return context == null ? null : context.CurrentId;
        }

        private static TraceContext Current
        {
            get { return CallContext.LogicalGetData(ConstDistributedTracing.ContextKeyName) as TraceContext; }
        }

        [Serializable]
        private sealed class TraceContext
        {
            public TraceContext(string rootId, string currentId)
            {
                RootId = rootId;
                CurrentId = currentId;
            }

            public string RootId { get; private set; }

            public string CurrentId { get; private set; }
        }
    }
}
