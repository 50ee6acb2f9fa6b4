// Stand-in for the "metrics" library, namespace metrics.Core: metric names and metric kinds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace metrics.Core
{
    /// <summary>A metric's identity: a context (usually the owner type's full name) and a name.</summary>
    public sealed class MetricName : IEquatable<MetricName>
    {
        public MetricName(Type owner, string name) : this(owner.FullName, name) { }

        public MetricName(string context, string name)
        {
            Context = context ?? string.Empty;
            Name = name ?? string.Empty;
        }

        public string Context { get; private set; }
        public string Name { get; private set; }

        public bool Equals(MetricName other) { return other != null && other.Context == Context && other.Name == Name; }
        public override bool Equals(object obj) { return Equals(obj as MetricName); }
        public override int GetHashCode() { return Context.GetHashCode() * 31 + Name.GetHashCode(); }
        public override string ToString() { return Context + "." + Name; }
    }

    public interface IMetric
    {
    }

    public class CounterMetric : IMetric
    {
        private long count;
        public long Count { get { return Interlocked.Read(ref count); } }
        public void Increment() { Interlocked.Increment(ref count); }
        public void Increment(long amount) { Interlocked.Add(ref count, amount); }
        public void Decrement() { Interlocked.Decrement(ref count); }
        public void Clear() { Interlocked.Exchange(ref count, 0); }
    }

    public class GaugeMetric<T> : IMetric
    {
        private readonly Func<T> evaluator;
        public GaugeMetric(Func<T> evaluator) { this.evaluator = evaluator; }
        public T Value { get { return evaluator(); } }
    }

    /// <summary>Keeps a sample of the recorded values (the latest ones when biased, a uniform reservoir otherwise).</summary>
    public class HistogramMetric : IMetric
    {
        private const int SampleSize = 1028;
        private readonly bool biased;
        private readonly List<long> sample = new List<long>();
        private readonly Random random = new Random();
        private long count, min = long.MaxValue, max = long.MinValue;
        private double sum, sumOfSquares;

        public HistogramMetric(bool biased) { this.biased = biased; }

        public void Update(long value)
        {
            lock (sample)
            {
                count++;
                min = Math.Min(min, value);
                max = Math.Max(max, value);
                sum += value;
                sumOfSquares += (double)value * value;
                // When biased, this stub keeps the latest 1028 values and drops the oldest first.
                // The metrics-net biased histogram instead keeps an exponentially decaying sample,
                // which favours recent values but can still hold older ones, so its percentiles
                // can differ from this stub's.
                if (sample.Count < SampleSize) sample.Add(value);
                else if (biased) { sample.RemoveAt(0); sample.Add(value); }
                else { var i = (long)(random.NextDouble() * count); if (i < SampleSize) sample[(int)i] = value; }
            }
        }

        public long Count { get { lock (sample) return count; } }
        public double Min { get { lock (sample) return count == 0 ? 0 : min; } }
        public double Max { get { lock (sample) return count == 0 ? 0 : max; } }
        public double Mean { get { lock (sample) return count == 0 ? 0 : sum / count; } }

        public double StdDev
        {
            get
            {
                lock (sample)
                {
                    if (count <= 1) return 0;
                    var mean = sum / count;
                    return Math.Sqrt(Math.Max(0, (sumOfSquares - count * mean * mean) / (count - 1)));
                }
            }
        }

        /// <summary>Values at the given quantiles (0..1) of the sample.</summary>
        public double[] Percentiles(params double[] percentiles)
        {
            long[] sorted;
            lock (sample) sorted = sample.OrderBy(v => v).ToArray();
            return percentiles.Select(p =>
            {
                if (sorted.Length == 0) return 0d;
                var pos = p * (sorted.Length + 1);
                if (pos < 1) return sorted[0];
                if (pos >= sorted.Length) return sorted[sorted.Length - 1];
                var lower = sorted[(int)pos - 1];
                return lower + (pos - Math.Floor(pos)) * (sorted[(int)pos] - lower);
            }).ToArray();
        }
    }

    /// <summary>Marks events and gives their mean rate and 1, 5 and 15 minute moving-average rates.</summary>
    public class MeterMetric : IMetric
    {
        private const long TickNanos = 5000000000L;
        private static readonly double[] Alphas = { 1 - Math.Exp(-5.0 / 60), 1 - Math.Exp(-5.0 / 60 / 5), 1 - Math.Exp(-5.0 / 60 / 15) };
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly double[] rates = new double[3];
        private readonly object sync = new object();
        private bool initialized;
        private long count, uncounted, lastTick;

        public MeterMetric(string eventType, TimeUnit rateUnit)
        {
            EventType = eventType;
            RateUnit = rateUnit;
        }

        public string EventType { get; private set; }
        public TimeUnit RateUnit { get; private set; }

        public void Mark() { Mark(1); }

        public void Mark(long n)
        {
            lock (sync) { Tick(); count += n; uncounted += n; }
        }

        public long Count { get { lock (sync) return count; } }

        public double MeanRate
        {
            get
            {
                lock (sync)
                {
                    var elapsed = Nanos;
                    return elapsed == 0 ? 0 : count / (double)elapsed * PerUnitNanos;
                }
            }
        }

        public double OneMinuteRate { get { return Rate(0); } }
        public double FiveMinuteRate { get { return Rate(1); } }
        public double FifteenMinuteRate { get { return Rate(2); } }

        private long Nanos { get { return (long)(clock.ElapsedTicks * (1e9 / Stopwatch.Frequency)); } }
        private double PerUnitNanos { get { return TimeUnitExtensions.ToDouble(RateUnit, 1, TimeUnit.Nanoseconds); } }

        private double Rate(int i)
        {
            lock (sync) { Tick(); return rates[i] * PerUnitNanos; }
        }

        // Folds the events of every elapsed 5 second tick into the moving averages (rates per nanosecond).
        private void Tick()
        {
            var now = Nanos;
            while (now - lastTick >= TickNanos)
            {
                var instant = uncounted / (double)TickNanos;
                uncounted = 0;
                for (var i = 0; i < rates.Length; i++)
                {
                    rates[i] = initialized ? rates[i] + Alphas[i] * (instant - rates[i]) : instant;
                }

                initialized = true;
                lastTick += TickNanos;
            }
        }
    }

    /// <summary>A histogram of durations plus a meter of their rate.</summary>
    public class TimerMetric : IMetric
    {
        private readonly HistogramMetric histogram = new HistogramMetric(true);
        private readonly MeterMetric meter;

        public TimerMetric(TimeUnit durationUnit, TimeUnit rateUnit)
        {
            DurationUnit = durationUnit;
            RateUnit = rateUnit;
            meter = new MeterMetric("calls", rateUnit);
        }

        public TimeUnit DurationUnit { get; private set; }
        public TimeUnit RateUnit { get; private set; }
        public MeterMetric Meter { get { return meter; } }

        public void Update(long duration, TimeUnit unit)
        {
            if (duration < 0) return;
            histogram.Update(unit.Convert(duration, TimeUnit.Nanoseconds));
            meter.Mark();
        }

        public T Time<T>(Func<T> action)
        {
            var watch = Stopwatch.StartNew();
            try { return action(); }
            finally { Update(watch.ElapsedTicks * 1000000000L / Stopwatch.Frequency, TimeUnit.Nanoseconds); }
        }

        public long Count { get { return histogram.Count; } }
        public double Min { get { return ToUnit(histogram.Min); } }
        public double Max { get { return ToUnit(histogram.Max); } }
        public double Mean { get { return ToUnit(histogram.Mean); } }
        public double StdDev { get { return ToUnit(histogram.StdDev); } }
        public double[] Percentiles(params double[] percentiles) { return histogram.Percentiles(percentiles).Select(ToUnit).ToArray(); }

        private double ToUnit(double nanos) { return TimeUnit.Nanoseconds.ToDouble(nanos, DurationUnit); }
    }

    /// <summary>A timer whose timing is started with Time() and ended by the returned context's Stop().</summary>
    public class CallbackTimerMetric : TimerMetric
    {
        public CallbackTimerMetric(TimeUnit durationUnit, TimeUnit rateUnit) : base(durationUnit, rateUnit) { }

        public CallbackTimerMetricContext Time() { return new CallbackTimerMetricContext(this); }

        public class CallbackTimerMetricContext
        {
            private readonly CallbackTimerMetric timer;
            private readonly Stopwatch watch = Stopwatch.StartNew();

            internal CallbackTimerMetricContext(CallbackTimerMetric timer) { this.timer = timer; }

            public void Stop()
            {
                watch.Stop();
                timer.Update(watch.ElapsedTicks * 1000000000L / Stopwatch.Frequency, TimeUnit.Nanoseconds);
            }
        }
    }

    /// <summary>A timer fed with durations measured elsewhere.</summary>
    public class ManualTimerMetric : TimerMetric
    {
        public ManualTimerMetric(TimeUnit durationUnit, TimeUnit rateUnit) : base(durationUnit, rateUnit) { }

        public void RecordElapsedMillis(long elapsedMillis) { Update(elapsedMillis, TimeUnit.Milliseconds); }
    }
}
