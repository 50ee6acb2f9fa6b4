/*
 * A STOMP frame made of a command, a body and a header map. Every construction sets content-length
 * from the body, and the header setter rejects names containing CR, LF or a colon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EvteTo.Cafe.Stomp
{
    public class StompMessage
    {
        /// <summary>
        /// These characters in a header name would break the "name:value" line format; header
        /// values are escaped by the serializer instead.
        /// </summary>
        private static readonly char[] HEADERINVALIDCHARS = new char[]
        {
            '\r',
            '\n',
            ':',
        };

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public StompMessage(string command)
            : this(command, string.Empty)
        {
        }

        public StompMessage(string command, string body)
            : this(command, body, new Dictionary<string, string>())
        {
        }

        internal StompMessage(string command, string body, Dictionary<string, string> headers)
        {
            this.Command = command;
            this.Body = body;
            // The supplied dictionary is stored itself, so changes made to it later show up in
            // Headers.
            this.headers = headers;
            // This counts UTF-8 bytes, e.g. body "abc" gives "3", and overwrites any
            // content-length in the supplied headers, including deserialized ones.
            this["content-length"] = Encoding.UTF8.GetByteCount(body).ToString(CultureInfo.InvariantCulture);
        }

        public Dictionary<string, string> Headers
        {
            get { return this.headers; }
        }

        public string Body
        {
            get;
            private set;
        }

        public string Command
        {
            get;
            private set;
        }

        /// <summary>
        /// Reading a missing header returns an empty string instead of throwing; writing checks
        /// only the name, never the value.
        /// </summary>
        public string this[string header]
        {
            get
            {
                if (this.headers.ContainsKey(header))
                {
                    return this.headers[header];
                }

                return string.Empty;
            }

            set
            {
                StompMessage.ValidateHeader(header);
                this.headers[header] = value;
            }
        }

        private static void ValidateHeader(string header)
        {
            if (header.IndexOfAny(StompMessage.HEADERINVALIDCHARS) != -1)
            {
                throw new ArgumentException("Invalid header name " + header);
            }
        }
    }
}
