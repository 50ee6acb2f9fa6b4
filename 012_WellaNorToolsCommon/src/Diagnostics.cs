namespace WellaNor.Tools.Common {
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Builds exceptions and traces them in one step, so callers write "throw
    /// Diagnostics.InvalidOperationException(...)" and every failure is also recorded under the
    /// tools' trace source.
    /// </summary>
    internal static class Diagnostics {
        const string TraceSourceName = "WellaNor.Tools.Common";

        static readonly TraceSource traceSource = new TraceSource(TraceSourceName);

        public static Exception InvalidOperationException(string message, params object[] arguments) {
            return Trace(new InvalidOperationException(Format(message, arguments)));
        }

        public static Exception ArgumentException(string message, params object[] arguments) {
            return Trace(new ArgumentException(Format(message, arguments)));
        }

        // A message given without arguments is already final text (callers pass pre-formatted
        // strings), so it is not run through string.Format again.
        static string Format(string message, object[] arguments) {
            return arguments == null || arguments.Length == 0
                ? message
                : string.Format(CultureInfo.InvariantCulture, message, arguments);
        }

        static Exception Trace(Exception e) {
            traceSource.TraceEvent(TraceEventType.Error, 0, e.Message);
            return e;
        }
    }
}
