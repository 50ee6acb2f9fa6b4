/*
 * Sends the values of all metrics in the Metrics object given to Initialize to a Graphite server,
 * as text lines over one new TCP connection per call. Initialize must run first; until then
 * WriteMetrics returns without sending anything. Each line's path joins a prefix, built once from
 * this machine's reversed host name and the service name, with each context, metric and value key,
 * in the order MetricsUtil.SortMetrics gives. All lines of one call share one timestamp.
 */
using metrics;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using WellaNor.Common.Tracking.MetricsTracking.Util;

namespace WellaNor.Common.Tracking.MetricsTracking.Graphite
{
    /// <summary>
    /// Pushes the values of every registered metric to a Graphite server, in its plaintext protocol
    /// ("path value timestamp" lines over TCP). Paths start with the reversed host name of this
    /// machine and the service name.
    /// </summary>
    public sealed class GraphiteLoggingSingleton
    {
        private static readonly GraphiteLoggingSingleton instance = new GraphiteLoggingSingleton();
        private Metrics metrics;
        private string prefix;
        private string hostName;
        private int port;

        private GraphiteLoggingSingleton()
        {
        }

        public static GraphiteLoggingSingleton Instance
        {
            get { return instance; }
        }

        public void Initialize(Metrics metrics, string serviceName, string hostName, int port)
        {
            this.metrics = metrics;
            this.hostName = hostName;
            this.port = port;
            this.prefix = MetricsUtil.GetName(MetricsUtil.GetReverseHostName(Dns.GetHostName()), serviceName);
        }

        public void WriteMetrics()
        {
            if (metrics == null)
            {
                return;
            }

            // Whole seconds since the Unix epoch, truncated by the long cast; for example, 90.7
            // seconds after the epoch gives "90".
            var timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
            var lines = new StringBuilder();
            foreach (var context in MetricsUtil.SortMetrics(metrics.All))
            {
                foreach (var metric in context.Value)
                {
                    foreach (var value in MetricsLoggingSingleton.GetValues(metric.Value))
                    {
                        lines.Append(Sanitize(MetricsUtil.GetName(prefix, context.Key, metric.Key, value.Key)))
                             .Append(' ').Append(value.Value).Append(' ').Append(timestamp).Append('\n');
                    }
                }
            }

            // If the host cannot be reached, the TcpClient constructor throws and no lines are
            // sent. Disposing the writer flushes the text before the connection closes.
            using (var client = new TcpClient(hostName, port))
            using (var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)))
            {
                writer.Write(lines.ToString());
            }
        }

        // Graphite splits paths on dots and does not take spaces.
        private static string Sanitize(string path)
        {
            return path.Replace(' ', '_').Replace('+', '.');
        }
    }
}
