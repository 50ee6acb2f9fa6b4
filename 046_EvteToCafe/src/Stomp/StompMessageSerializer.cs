/*
 * Converts STOMP frames to and from their text wire form. Serialize writes the command line, one
 * "name:value" line per header with escaped values, a blank line, the body and a NUL terminator.
 * Deserialize reads the same layout back, unescapes header values and rebuilds the message, which
 * recomputes content-length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WellaNor.Common.Tracking;

namespace EvteTo.Cafe.Stomp
{
    public static class StompMessageSerializer
    {
        public static string Serialize(StompMessage message)
        {
            var messageBuilder = new StringBuilder();
            // Header names are written as they are; StompMessage's setter has already rejected
            // names with CR, LF or a colon.
            messageBuilder.Append(message.Command + "\n");
            if (message.Headers != null)
            {
                foreach (var kvp in message.Headers)
                {
                    messageBuilder.Append(kvp.Key + ":" + EscapeHeader(kvp.Value) + "\n");
                }
            }

            messageBuilder.Append("\n");
            messageBuilder.Append(message.Body);
            // The NUL character ends the frame on the wire.
            messageBuilder.Append('\0');

            return messageBuilder.ToString();
        }

        public static StompMessage Deserialize(string message)
        {
            string command;
            var headers = new Dictionary<string, string>();
            string body;

            using (var reader = new StringReader(message))
            {
                // Empty input yields a null command, which HandleMessage treats as nothing to
                // dispatch.
                command = reader.ReadLine();

                var line = reader.ReadLine();
                // Header lines are read until a blank line or the end of input; a null from
                // ReadLine is turned into an empty string so the loop stops.
                while (!string.IsNullOrEmpty(line))
                {
                    var separatorPosition = line.IndexOf(':');
                    // The split happens at the first colon, which works because escaped values
                    // contain no raw colon. Lines with no colon, or starting with one, are logged
                    // and skipped, and a repeated name keeps its last value.
                    if (separatorPosition > 0)
                    {
                        var headerName  = line.Substring(0, separatorPosition);
                        var headerValue = line.Substring(separatorPosition + 1);
                        headers[headerName] = UnEscapeHeader(headerValue);
                    }
                    else
                    {
                        Logs.WriteFormatted(System.Diagnostics.TraceEventType.Warning, "Warning", "Invalid header '{0}'. Full message: {1}", line, message);
                    }

                    line = reader.ReadLine() ?? string.Empty;
                }

                body = reader.ReadToEnd() ?? string.Empty;
                // Trailing CR, LF and NUL characters are removed, so a body that really ends with
                // them loses those characters.
                body = body.TrimEnd('\r', '\n', '\0');
            }

            return new StompMessage(command, body, headers);
        }

        /// <summary>
        /// The backslash is replaced first so the backslashes added by the later replacements are
        /// not doubled. For example ":" becomes "\c", not "\\c".
        /// </summary>
        private static string EscapeHeader(string value)
        {
            // order is important
            return value
                .Replace("\\", "\\\\")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n")
                .Replace(":", "\\c");
        }

        /// <summary>
        /// Escape pairs are decoded left to right: the four characters a\\c become "a\c", not "a:".
        /// An unknown escape or a trailing lone backslash is kept as it is.
        /// </summary>
        private static string UnEscapeHeader(string value)
        {
            // decode in a single pass so an escaped backslash never starts another escape
            var result = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                var ch = value[i];
                if (ch == '\\' && i + 1 < value.Length)
                {
                    switch (value[i + 1])
                    {
                        case 'c': result.Append(':'); i++; continue;
                        case 'n': result.Append('\n'); i++; continue;
                        case 'r': result.Append('\r'); i++; continue;
                        case '\\': result.Append('\\'); i++; continue;
                    }
                }
                result.Append(ch);
            }
            return result.ToString();
        }
    }
}
