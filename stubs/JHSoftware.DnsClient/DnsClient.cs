// Stand-in for the JHSoftware DnsClient library (DNS queries), which is not served here. It holds
// the reverse lookup its callers use and answers it through the system resolver (System.Net.Dns):
// the PTR name first, then any aliases. A failed lookup raises the library's exception for it.
namespace JHSoftware
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;

    public static class DnsClient
    {
        /// <summary>
        /// Looks up the host names of an address. Options may be null (the system's DNS servers).
        /// </summary>
        public static string[] LookupReverse(IPAddress ip, RequestOptions options)
        {
            if (ip == null)
            {
                throw new ArgumentNullException("ip");
            }

            IPHostEntry entry;
            try
            {
                entry = Dns.GetHostEntry(ip);
            }
            catch (SocketException ex)
            {
                switch (ex.SocketErrorCode)
                {
                    case SocketError.HostNotFound:
                        throw new NXDomainException();
                    case SocketError.NoData:
                        throw new NoDataException();
                    default:
                        throw new NoDefinitiveAnswerException();
                }
            }

            var names = new List<string>();
            foreach (var name in new[] { entry.HostName }.Concat(entry.Aliases))
            {
                var trimmed = string.IsNullOrEmpty(name) ? null : name.TrimEnd('.');
                // A resolver without a PTR record may echo the address back as the "name".
                IPAddress echoed;
                if (!string.IsNullOrEmpty(trimmed) && !IPAddress.TryParse(trimmed, out echoed) && !names.Contains(trimmed))
                {
                    names.Add(trimmed);
                }
            }

            if (names.Count == 0)
            {
                throw new NXDomainException();
            }

            return names.ToArray();
        }

        /// <summary>Options of a request (the system's resolver settings are used).</summary>
        public class RequestOptions
        {
        }

        public class NoDnsServersException : Exception
        {
            public NoDnsServersException() : base("No DNS servers are configured.") { }
        }

        public class NXDomainException : Exception
        {
            public NXDomainException() : base("The domain name does not exist.") { }
        }

        public class NoDataException : Exception
        {
            public NoDataException() : base("The domain name has no records of the type asked for.") { }
        }

        public class NoDefinitiveAnswerException : Exception
        {
            public NoDefinitiveAnswerException() : base("No DNS server gave a definitive answer.") { }
        }
    }
}
