/*
 * Sends Enterprise Library trace output to standard output. TraceData turns each entry into text
 * and hands it to WriteLine, and Write and WriteLine pass strings straight to Console.
 */
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using System;

namespace WellaNor.Common.Tracking
{
    /// <summary>
    /// With this attribute the listener is set up as a custom trace listener entry in logging
    /// configuration, which is also how a Formatter can be attached to it.
    /// </summary>
    [ConfigurationElementType(typeof(CustomTraceListenerData))]
    public class ConsoleListener : CustomTraceListener
    {
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // Log entries go through the configured Formatter (ToString if none is set), other
            // non-null data is written with ToString, and null data writes nothing.
            var entry = data as LogEntry;
            if (entry != null)
            {
                string text = Formatter != null ? Formatter.Format(entry) : entry.ToString();
                WriteLine(text);
            }
            else if (data != null)
            {
                WriteLine(data.ToString());
            }
        }

        public override void Write(string message)
        {
            // Goes to standard output as it is, with no added prefix or buffering.
            Console.Write(message);
        }

        public override void WriteLine(string message)
        {
            Console.WriteLine(message);
        }
    }
}
