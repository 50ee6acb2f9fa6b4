// Stand-in for the "metrics" library (metrics-net style registry: namespaces metrics and metrics.Core).
// Only the members its callers use; the metrics really count, time and measure rates.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using metrics.Core;

namespace metrics
{
    /// <summary>Time units, as in java.util.concurrent.TimeUnit.</summary>
    public enum TimeUnit
    {
        Nanoseconds = 0,
        Microseconds = 1,
        Milliseconds = 2,
        Seconds = 3,
        Minutes = 4,
        Hours = 5,
        Days = 6
    }

    public static class TimeUnitExtensions
    {
        private static readonly long[] NanosPerUnit =
        {
            1L, 1000L, 1000000L, 1000000000L, 60000000000L, 3600000000000L, 86400000000000L
        };

        /// <summary>Converts <paramref name="duration"/> given in <paramref name="unit"/> to <paramref name="targetUnit"/>.</summary>
        public static long Convert(this TimeUnit unit, long duration, TimeUnit targetUnit)
        {
            long from = NanosPerUnit[(int)unit], to = NanosPerUnit[(int)targetUnit];
            // 2 Seconds to Milliseconds gives 2 * (1000000000 / 1000000) = 2000, and 1500
            // Milliseconds to Seconds gives 1500 / 1000 = 1, with the remainder dropped. Java's
            // TimeUnit.convert clamps an overflowing result to the long limits, but this
            // multiplication has no such check.
            return from >= to ? duration * (from / to) : duration / (to / from);
        }

        public static double ToDouble(this TimeUnit unit, double duration, TimeUnit targetUnit)
        {
            return duration * NanosPerUnit[(int)unit] / NanosPerUnit[(int)targetUnit];
        }
    }

    /// <summary>A registry of named metrics; asking twice for the same name gives the same metric.</summary>
    public class Metrics
    {
        private readonly ConcurrentDictionary<MetricName, IMetric> metrics = new ConcurrentDictionary<MetricName, IMetric>();

        /// <summary>All registered metrics.</summary>
        public IDictionary<MetricName, IMetric> All
        {
            get { return new Dictionary<MetricName, IMetric>(metrics); }
        }

        public CounterMetric Counter(Type owner, string name) { return Get(new MetricName(owner, name), () => new CounterMetric()); }
        public CounterMetric Counter(string context, string name) { return Get(new MetricName(context, name), () => new CounterMetric()); }

        public GaugeMetric<T> Gauge<T>(Type owner, string name, Func<T> evaluator) { return Get(new MetricName(owner, name), () => new GaugeMetric<T>(evaluator)); }

        public HistogramMetric Histogram(Type owner, string name, bool biased) { return Get(new MetricName(owner, name), () => new HistogramMetric(biased)); }
        public HistogramMetric Histogram(string context, string name, bool biased) { return Get(new MetricName(context, name), () => new HistogramMetric(biased)); }
        public HistogramMetric Histogram(Type owner, string name) { return Histogram(owner, name, true); }
        public HistogramMetric Histogram(string context, string name) { return Histogram(context, name, true); }

        public MeterMetric Meter(Type owner, string name, string eventType, TimeUnit rateUnit) { return Get(new MetricName(owner, name), () => new MeterMetric(eventType, rateUnit)); }
        public MeterMetric Meter(string context, string name, string eventType, TimeUnit rateUnit) { return Get(new MetricName(context, name), () => new MeterMetric(eventType, rateUnit)); }

        public TimerMetric Timer(Type owner, string name, TimeUnit durationUnit, TimeUnit rateUnit) { return Get(new MetricName(owner, name), () => new TimerMetric(durationUnit, rateUnit)); }
        public CallbackTimerMetric CallbackTimer(Type owner, string name, TimeUnit durationUnit, TimeUnit rateUnit) { return Get(new MetricName(owner, name), () => new CallbackTimerMetric(durationUnit, rateUnit)); }
        public ManualTimerMetric ManualTimer(Type owner, string name, TimeUnit durationUnit, TimeUnit rateUnit) { return Get(new MetricName(owner, name), () => new ManualTimerMetric(durationUnit, rateUnit)); }

        private T Get<T>(MetricName name, Func<T> create) where T : IMetric
        {
            var metric = metrics.GetOrAdd(name, n => create());
            if (!(metric is T))
            {
                throw new InvalidOperationException("A metric named " + name + " of another kind already exists");
            }

            return (T)metric;
        }
    }
}
