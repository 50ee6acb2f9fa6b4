/*
 * Holds one process-wide metrics registry and its reporting settings, all read from app settings
 * by Initialize. Initialize must run before any of the factory methods, because each one calls
 * into the static registry that Initialize creates. When MetricsEnable parses to true, Initialize
 * starts a background loop that writes metrics through the logging singleton once per period. If a
 * Graphite host name is also set, a second loop pushes the same registry to Graphite. Every timer
 * and meter made here uses fixed units: durations in milliseconds and rates per second.
 */
using metrics;
using metrics.Core;
using System.Threading.Tasks;
using GraphiteLogger = WellaNor.Common.Tracking.MetricsTracking.Graphite.GraphiteLoggingSingleton;

namespace WellaNor.Common.Tracking.MetricsTracking
{
    using System;
    using System.Configuration;
    using System.Diagnostics;

    public static class MetricsTracker
    {
        /// <summary>
        /// The HTTP module builds "web.responseCodes.other" from this name and uses that meter for
        /// statuses that have no meter of their own.
        /// </summary>
        public static string OtherStatusCodeMeterName
        {
            get
            {
                return "responseCodes.other";
            }
        }

        #region Private Members
        /// <summary>
        /// The registry behind every factory method. It is still created when metrics are disabled,
        /// so callers can record values even when nothing reports them. Each call to Initialize
        /// replaces it with a new instance.
        /// </summary>
        private static Metrics metric;
        private static bool isMetricsEnabled;
        private static string serviceName;
        private static int periodMinutes;
        private static string graphiteHostName;
        private static int graphiteHostPort;
        private static TimeUnit durationUnit;
        private static TimeUnit rateUnit;
        private static bool isGraphiteEnabled;
        #endregion

        #region Public Methods
        public static void Initialize(string serviceName)
        {
            // A missing or unparsable setting counts as disabled.
            if (!bool.TryParse(ConfigurationManager.AppSettings["MetricsEnable"], out isMetricsEnabled))
            {
                isMetricsEnabled = false;
            }

            // A missing or unparsable setting gives a period of 5 minutes.
            if (!int.TryParse(ConfigurationManager.AppSettings["MetricsPeriodMinutes"], out periodMinutes))
            {
                periodMinutes = 5;
            }

            // A null setting becomes an empty string, so the startup message shows a blank host,
            // and Graphite stays off.
            graphiteHostName = ConfigurationManager.AppSettings["MetricsGraphiteHostName"];
            if (string.IsNullOrEmpty(graphiteHostName))
            {
                graphiteHostName = string.Empty;
            }

            // A missing or unparsable setting gives port 2003.
            if (!int.TryParse(ConfigurationManager.AppSettings["MetricsGraphiteHostPort"], out graphiteHostPort))
            {
                graphiteHostPort = 2003;
            }

            durationUnit = TimeUnit.Milliseconds;
            rateUnit = TimeUnit.Seconds;

            // The field has to be qualified here because the parameter of the same name hides it.
            MetricsTracker.serviceName = serviceName;
            metric = new Metrics();
            if (isMetricsEnabled)
            {
                if (!string.IsNullOrEmpty(graphiteHostName))
                {
                    isGraphiteEnabled = true;
                }

                // Setup to log metrics
                MetricsLoggingSingleton.Instance.Initialize(metric);

                // Start the metrics
                var reportInterval = TimeUnitExtensions.Convert(TimeUnit.Minutes, periodMinutes, TimeUnit.Seconds);
                // For example, periodMinutes 5 converts to 300 seconds, which gives a 300-second
                // delay between reports in both loops.
                var interval = TimeSpan.FromSeconds(reportInterval);

                Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Metrics",
                    "Metrics Tracking Enabled. Logging at every {0} minutes. Graphite Host {1} and Port {2}",
                    periodMinutes, graphiteHostName, graphiteHostPort);
               
                // StartNew with an async lambda returns as soon as the loop reaches its first
                // await. The loop is not awaited or cancelled, so it runs for the life of the
                // process.
                Task.Factory.StartNew(async () =>
                {
                    Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Metrics", "Starting Metrics Tracking in {0}", serviceName);

                    while (true)
                    {
                        // The delay comes before each write, so the first report appears one full
                        // interval after startup rather than at once.
                        await Task.Delay(interval);
                        try
                        {
                            MetricsLoggingSingleton.Instance.WriteMetrics();
                        }
                        catch (Exception ex)
                        {
                            // A failed write is logged and the loop carries on to the next
                            // interval, so one bad report does not stop later ones.
                            Logs.WriteFormatted(TraceEventType.Error, "EvteTo.Metrics", "{0}", ex);
                        }
                    }
                });

                if (isGraphiteEnabled)
                {
                    // The Graphite singleton is initialized before its loop starts, so the first
                    // push finds the registry, service name and endpoint already set.
                    GraphiteLogger.Instance.Initialize(metric, serviceName, graphiteHostName, graphiteHostPort);
                    // Setup to push metrics to graphite on a different thread every periodMinutes
                    Task.Factory.StartNew(async () =>
                    {
                        Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Metrics", "Starting Graphite Logging in {0}", serviceName);

                        while (true)
                        {
                            await Task.Delay(interval);
                            try
                            {
                                GraphiteLogger.Instance.WriteMetrics();
                            }
                            catch (Exception ex)
                            {
                                Logs.WriteFormatted(TraceEventType.Error, "EvteTo.Metrics", "{0}", ex);
                            }
                        }
                    });
                }
            }
            else
            {
                Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Metrics",
                    "Metrics is not enabled. Will not log any metrics information");
            }
        }

        [CLSCompliant(false)]
        public static CounterMetric Counter(Type owner, string name)
        {
            // This and each factory below delegate to the static registry. If Initialize has not
            // run yet, that field is null and the call throws NullReferenceException.
            return metric.Counter(owner, name);
        }

        [CLSCompliant(false)]
        public static GaugeMetric<T> Gauge<T>(Type owner, string name, Func<T> evaluator)
        {
            return metric.Gauge(owner, name, evaluator);
        }

        [CLSCompliant(false)]
        public static CounterMetric Counter(string context, string name)
        {
            return metric.Counter(context, name);
        }

        [CLSCompliant(false)]
        public static HistogramMetric Histogram(Type owner, string name, bool biased)
        {
            return metric.Histogram(owner, name, biased);
        }

        [CLSCompliant(false)]
        public static HistogramMetric Histogram(string context, string name, bool biased)
        {
            return metric.Histogram(context, name, biased);
        }

        [CLSCompliant(false)]
        public static HistogramMetric Histogram(Type owner, string name)
        {
            return metric.Histogram(owner, name);
        }

        [CLSCompliant(false)]
        public static HistogramMetric Histogram(string context, string name)
        {
            return metric.Histogram(context, name);
        }

        [CLSCompliant(false)]
        public static MeterMetric Meter(Type owner, string name, string eventType)
        {
            // Meters count events per second, using the rate unit fixed in Initialize.
            return metric.Meter(owner, name, eventType, rateUnit);
        }

        [CLSCompliant(false)]
        public static MeterMetric Meter(string context, string name, string eventType)
        {
            return metric.Meter(context, name, eventType, rateUnit);
        }

        [CLSCompliant(false)]
        public static TimerMetric Timer(Type owner, string name)
        {
            // The three timer kinds all record durations in milliseconds and rates per second.
            return metric.Timer(owner, name, durationUnit, rateUnit);
        }

        [CLSCompliant(false)]
        public static CallbackTimerMetric CallbackTimer(Type owner, string name)
        {
            return metric.CallbackTimer(owner, name, durationUnit, rateUnit);
        }

        [CLSCompliant(false)]
        public static ManualTimerMetric ManualTimer(Type owner, string name)
        {
            return metric.ManualTimer(owner, name, durationUnit, rateUnit);
        }
        #endregion
    }
}
