/*
 * Measures every ASP.NET request through HTTP module events. It keeps a count of requests in
 * flight, a callback timer over each request's duration, and a meter per response status code. The
 * static constructor runs once per AppDomain, before any module instance is used, and it
 * initializes MetricsTracker and creates these shared metrics. Each module instance then
 * subscribes to BeginRequest and EndRequest. BeginRequest raises the counter and starts a timing
 * context; EndRequest marks the status meter, lowers the counter and stops that context.
 */
using metrics.Core;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Web;
using WellaNor.Common.Constants.Tracking;
using WellaNor.Common.Tracking.MetricsTracking.Util;

namespace WellaNor.Common.Tracking.MetricsTracking.Web.Modules
{
    public class MetricsHttpModule : IHttpModule
    {
        #region Private Fields
        private const string WEB = "web";
        private static string applicationName;
        private static bool applicationStarted;
        private static CounterMetric activeRequests;
        private static CallbackTimerMetric requestTimer;
        private static IDictionary<HttpStatusCode, MeterMetric> metersByStatusCode;
        private static MeterMetric otherMeter;

        /// <summary>
        /// Kept per instance, because an HttpApplication instance serves one request at a time, so
        /// the context started in BeginRequest is the one EndRequest stops.
        /// </summary>
        private CallbackTimerMetric.CallbackTimerMetricContext requestTimerContext;
        #endregion

        #region Constructor(s)
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static MetricsHttpModule()
        {
            applicationStarted = false;
            if (!applicationStarted)
            {
                Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Metrics", "{0}",
                    "MetricsHttpModule is loaded");
                // Running this from the static constructor means MetricsTracker is set up only
                // once, however many module instances ASP.NET creates.
                Initialize();
                applicationStarted = true;
            }
        }
        #endregion

        #region IHttpModule Members
        public void Init(HttpApplication context)
        {
            context.BeginRequest += Application_BeginRequest;
            context.EndRequest += Application_EndRequest;
        }

        public void Dispose()
        {

        }
        #endregion

        #region Private Methods
        private static void Initialize()
        {
            applicationName = ConfigurationManager.AppSettings["MetricApplicationName"];
            if (string.IsNullOrEmpty(applicationName))
            {
                // Falls back to "webapp" when the setting is missing or empty; the value is
                // trimmed before MetricsTracker gets it.
                applicationName = "webapp";
            }

            MetricsTracker.Initialize(applicationName.Trim());

            activeRequests = MetricsTracker.Counter(typeof(MetricsHttpModule),
                MetricsUtil.GetName(WEB, "activeRequests"));
            requestTimer = MetricsTracker.CallbackTimer(typeof(MetricsHttpModule),
                MetricsUtil.GetName(WEB, "requests"));

            metersByStatusCode = new Dictionary<HttpStatusCode, MeterMetric>();
            // Creates one status meter per mapped code, each named "web." plus the mapped name, so
            // per-request lookups never create metrics.
            foreach (KeyValuePair<HttpStatusCode, string> e in MetricsWebUtils.MeterNamesByHttpStatusCodes)
            {
                metersByStatusCode.Add(e.Key, MetricsTracker.Meter(typeof(MetricsHttpModule),
                    MetricsUtil.GetName(WEB, e.Value),
                    "status"));
            }

            otherMeter = MetricsTracker.Meter(typeof(MetricsHttpModule),
                        MetricsUtil.GetName(WEB, MetricsTracker.OtherStatusCodeMeterName),
                        "status");
        }

        /// <summary>
        /// A status with its own meter marks that meter, and any other status marks the shared
        /// "web.responseCodes.other" meter.
        /// </summary>
        private static void MarkMeterForStatusCode(HttpStatusCode statusCode)
        {
            MeterMetric meter;

            if (metersByStatusCode.TryGetValue(statusCode, out meter))
            {
                if (meter != null)
                    meter.Mark();
            }
            else
            {
                if (otherMeter != null)
                    otherMeter.Mark();
            }
        }

        private void Application_BeginRequest(object sender, EventArgs e)
        {
            activeRequests.Increment();
            requestTimerContext = requestTimer.Time();
        }

        private void Application_EndRequest(object sender, EventArgs e)
        {
            HttpApplication applcation = (HttpApplication)sender;
            HttpContext context = applcation.Context;
            // Any integer casts to HttpStatusCode, even one with no named member, and an unmapped
            // code simply falls through to the other-status meter.
            HttpStatusCode status = (HttpStatusCode)context.Response.StatusCode;

            MarkMeterForStatusCode(status);
            // Balances the increment in BeginRequest, so the counter shows requests still in
            // flight.
            activeRequests.Decrement();
            // Stopping the context records this request's elapsed time in the shared request
            // timer.
            requestTimerContext.Stop();
        }
        #endregion
    }
}
