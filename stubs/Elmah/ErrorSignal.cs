// Stand-in for ELMAH's ErrorSignal: an error raised for the current request is handed to the
// Raised handlers and written to the trace (ELMAH's error log is not served here).
namespace Elmah
{
    using System;
    using System.Diagnostics;
    using System.Web;

    public sealed class ErrorSignalEventArgs : EventArgs
    {
        public ErrorSignalEventArgs(Exception exception, HttpContext context)
        {
            Exception = exception;
            Context = context;
        }

        public Exception Exception { get; private set; }

        public HttpContext Context { get; private set; }
    }

    public sealed class ErrorSignal
    {
        private static readonly ErrorSignal Signal = new ErrorSignal();

        public event EventHandler<ErrorSignalEventArgs> Raised;

        public static ErrorSignal FromCurrentContext()
        {
            return Signal;
        }

        public void Raise(Exception e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            var context = HttpContext.Current;
            Trace.TraceError("{0} {1}: {2}", DateTime.UtcNow.ToString("o"), context != null ? context.Request.RawUrl : string.Empty, e);
            var handler = Raised;
            if (handler != null)
            {
                handler(this, new ErrorSignalEventArgs(e, context));
            }
        }
    }
}
