/*
 * String helpers for metric reporting. They build dot-separated metric names, reverse host names,
 * write numbers in invariant-culture text, and abbreviate time units. SortMetrics groups a
 * registry into a two-level view, sorted first by context and then by name.
 */
using metrics;
using metrics.Core;
using System.Collections.Generic;
using System.Text;

namespace WellaNor.Common.Tracking.MetricsTracking.Util
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    public static class MetricsUtil
    {
        /// <summary>
        /// Joins the non-empty parts with dots. For example, ("web", "activeRequests") gives
        /// "web.activeRequests" and ("", "a", "b") gives "a.b". A null start returns an empty
        /// string and ignores every later name.
        /// </summary>
        public static string GetName(string start, params string[] names)
        {
            var sb = new StringBuilder();
            Append(sb, start);

            if (start != null)
            {
                foreach (var name in names)
                {
                    Append(sb, name);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reverses the dot-separated labels and drops empty ones. For example, "api.example.com"
        /// gives "com.example.api" and "a..b." gives "b.a". A null or empty input gives an empty
        /// string.
        /// </summary>
        public static string GetReverseHostName(string hostName)
        {
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(hostName))
            {
                return string.Empty;
            }

            string[] parts;
            parts = hostName.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries);

            for (var i = parts.Length - 1; i >= 0; i--)
            {
                if (sb.Length > 0)
                {
                    sb.Append('.');
                }

                sb.Append(parts[i]);
            }

            return sb.ToString();
        }

        public static String Format(long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static String Format(double value)
        {
            // Always prints two decimals with a period, whatever the current culture. For example,
            // 1234.567 gives "1234.57".
            return string.Format(CultureInfo.InvariantCulture, "{0:F2}", value);
        }

        [CLSCompliant(false)]
        public static string AbbreviateTimeUnit(TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Nanoseconds:
                    return "ns";
                case TimeUnit.Microseconds:
                    return "us";
                case TimeUnit.Milliseconds:
                    return "ms";
                case TimeUnit.Seconds:
                    return "s";
                case TimeUnit.Minutes:
                    return "m";
                case TimeUnit.Hours:
                    return "h";
                case TimeUnit.Days:
                    return "d";
                default:
                    // Any TimeUnit value not listed above throws instead of returning an empty
                    // abbreviation.
                    throw new ArgumentOutOfRangeException("unit");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IDictionary<string, IDictionary<string, IMetric>> SortMetrics(IDictionary<MetricName, IMetric> metrics)
        {
            // The outer map is keyed by context and each inner map by metric name. Both are
            // SortedDictionary instances, so enumeration follows the default string ordering.
            var sortedMetrics = new SortedDictionary<string, IDictionary<string,IMetric>>();

            foreach (var entrySet in metrics)
            {
                var metricName = entrySet.Key;
                IDictionary<string, IMetric> subDictionary;
                var context = metricName.Context;

                if (!sortedMetrics.ContainsKey(context))
                {
                    subDictionary = new SortedDictionary<string, IMetric>();
                    sortedMetrics.Add(context, subDictionary);
                }
                else
                {
                    subDictionary = sortedMetrics[context];
                }

                // Add throws ArgumentException if two entries share the same context and name.
                subDictionary.Add(entrySet.Key.Name, entrySet.Value);
            }

            return sortedMetrics;
        }

        #region Private Methods
        /// <summary>
        /// Skips null or empty parts and writes a dot only between parts, so the result never
        /// starts with a dot or doubles one.
        /// </summary>
        private static void Append(StringBuilder builder, string part)
        {
            if (!string.IsNullOrEmpty(part))
            {
                if (builder.Length > 0)
                {
                    builder.Append('.');
                }
                builder.Append(part);
            }
        }
        #endregion
    }
}
