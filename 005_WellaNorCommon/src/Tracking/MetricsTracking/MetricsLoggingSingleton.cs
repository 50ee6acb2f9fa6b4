/*
 * Holds one process-wide reference to a metrics registry and, on each WriteMetrics call, logs
 * every metric as a single line of name=value pairs. Initialize must run first; until then, or
 * after it is given null, WriteMetrics writes nothing. GetValues chooses the fields from the
 * metric's type, and Value only pairs a field name with its text.
 */
using metrics;
using metrics.Core;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WellaNor.Common.Tracking.MetricsTracking.Util;

namespace WellaNor.Common.Tracking.MetricsTracking
{
    /// <summary>
    /// Writes the values of every registered metric to the log (category "EvteTo.Metrics"), one
    /// line per metric, grouped and sorted by context.
    /// </summary>
    public sealed class MetricsLoggingSingleton
    {
        /// <summary>
        /// Created by the static initializer. The private constructor makes this the only instance.
        /// </summary>
        private static readonly MetricsLoggingSingleton instance = new MetricsLoggingSingleton();
        private Metrics metrics;

        private MetricsLoggingSingleton()
        {
        }

        public static MetricsLoggingSingleton Instance
        {
            get { return instance; }
        }

        public void Initialize(Metrics metrics)
        {
            this.metrics = metrics;
        }

        public void WriteMetrics()
        {
            if (metrics == null)
            {
                return;
            }

            foreach (var context in MetricsUtil.SortMetrics(metrics.All))
            {
                foreach (var metric in context.Value)
                {
                    // For a counter, the value part is count= followed by the formatted count.
                    var values = string.Join(", ", GetValues(metric.Value).Select(v => v.Key + "=" + v.Value));
                    Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Metrics", "{0}: {1}",
                        MetricsUtil.GetName(context.Key, metric.Key), values);
                }
            }
        }

        /// <summary>
        /// The reported values of a metric by field name: count and rates for counters, meters
        /// and timers, and the distribution for histograms and timers (durations in the timer's
        /// unit, rates per its rate unit).
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, string>> GetValues(IMetric metric)
        {
            var counter = metric as CounterMetric;
            if (counter != null)
            {
                // A counter reports only its count and returns at once.
                yield return Value("count", MetricsUtil.Format(counter.Count));
                yield break;
            }

            // A timer is read through its Meter, so a timer reports the meter's count and rates as
            // well as the distribution below. The rate names carry the unit, as in meanRate_per_
            // followed by the abbreviated rate unit.
            var meter = metric as MeterMetric ?? (metric is TimerMetric ? ((TimerMetric)metric).Meter : null);
            if (meter != null)
            {
                var unit = MetricsUtil.AbbreviateTimeUnit(meter.RateUnit);
                yield return Value("count", MetricsUtil.Format(meter.Count));
                yield return Value("meanRate_per_" + unit, MetricsUtil.Format(meter.MeanRate));
                yield return Value("m1Rate_per_" + unit, MetricsUtil.Format(meter.OneMinuteRate));
                yield return Value("m5Rate_per_" + unit, MetricsUtil.Format(meter.FiveMinuteRate));
                yield return Value("m15Rate_per_" + unit, MetricsUtil.Format(meter.FifteenMinuteRate));
            }

            var histogram = metric as HistogramMetric;
            var timer = metric as TimerMetric;
            // A histogram adds its own count here, while a timer's count already came from its
            // meter, so each metric reports count once. Only timers get a duration-unit suffix.
            if (histogram != null || timer != null)
            {
                var suffix = timer == null ? string.Empty : "_" + MetricsUtil.AbbreviateTimeUnit(timer.DurationUnit);
                // Asked once for 0.5, 0.75, 0.95 and 0.99; the indices used below follow that
                // order.
                var percentiles = timer != null ? timer.Percentiles(0.5, 0.75, 0.95, 0.99) : histogram.Percentiles(0.5, 0.75, 0.95, 0.99);
                if (histogram != null)
                {
                    yield return Value("count", MetricsUtil.Format(histogram.Count));
                }

                yield return Value("min" + suffix, MetricsUtil.Format(timer != null ? timer.Min : histogram.Min));
                yield return Value("max" + suffix, MetricsUtil.Format(timer != null ? timer.Max : histogram.Max));
                yield return Value("mean" + suffix, MetricsUtil.Format(timer != null ? timer.Mean : histogram.Mean));
                yield return Value("stddev" + suffix, MetricsUtil.Format(timer != null ? timer.StdDev : histogram.StdDev));
                yield return Value("p50" + suffix, MetricsUtil.Format(percentiles[0]));
                yield return Value("p75" + suffix, MetricsUtil.Format(percentiles[1]));
                yield return Value("p95" + suffix, MetricsUtil.Format(percentiles[2]));
                yield return Value("p99" + suffix, MetricsUtil.Format(percentiles[3]));
                yield break;
            }

            // A gauge is generic; its value is read through its Value property.
            var gaugeValue = meter == null ? metric.GetType().GetProperty("Value") : null;
            // Any remaining metric that isn't a meter and has a public Value property counts as a
            // gauge. A metric with neither yields no fields, and its line has an empty value list.
            if (gaugeValue != null)
            {
                // The invariant culture keeps the formatting the same whatever the machine's
                // culture is.
                yield return Value("value", System.Convert.ToString(gaugeValue.GetValue(metric, null), System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        private static KeyValuePair<string, string> Value(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }
    }
}
