/*
 * Formats a message into an InvalidOperationException, logs it as an Error event on a shared
 * TraceSource, and returns it for the caller to throw.
 */
using System.Diagnostics.CodeAnalysis;
namespace WellaNor.Cdk.Activities {
    using System;
    using System.Diagnostics;
    using System.Globalization;

    internal static class Diagnostics {
        const string RepositorySourceName = "WellaNor.Cdk.Activities";

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        static TraceSource traceSource = new TraceSource(RepositorySourceName);

        public static Exception InvalidOperationException(string message, params object[] arguments) {
            // Invariant culture keeps the text the same on every machine; a placeholder index
            // beyond the supplied arguments makes string.Format throw FormatException.
            string formattedMessage = string.Format(CultureInfo.InvariantCulture, message, arguments);
            InvalidOperationException e = new InvalidOperationException(formattedMessage);
            traceSource.TraceEvent(TraceEventType.Error, 0, e.Message);
            // Returned rather than thrown, so callers write "throw
            // Diagnostics.InvalidOperationException(...)".
            return e;
        }
    }
}
