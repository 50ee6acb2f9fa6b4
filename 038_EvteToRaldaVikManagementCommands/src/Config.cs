/*
 * Supplies the constants and size limits used for log bundling: default output directories for log
 * and telemetry bundles, a zip file name format and an output key name. The two size limits come
 * from app settings, each with a fixed default. Each property get reads AppSettings again, and
 * this class stores nothing between calls.
 */
using System.Configuration;

namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    public static class Config
    {
        public const string DefaultLogBundlePath = "/opt/evteto/var/support-bundle/log";
        public const string DefaultTelemetryBundlePath = "/opt/evteto/var/support-bundle/telemetry";
        /// <summary>
        /// Takes two format arguments; the "-RALDAVIK.zip" suffix is fixed.
        /// </summary>
        public const string LogBundleFileNameFormat = "{0}_{1}-RALDAVIK.zip";

        public static int MaxByteSizeOfEventLogFiles
        {
            get
            {
                var eventLogCollectionParameterOverride = ConfigurationManager.AppSettings["MaxByteSizeOfEventLogFiles"];
                int eventLogCollectionParameterOverrideValue;
                // TryParse fails on a missing key (null), an empty string, non-numeric text or a
                // value outside int range such as "3000000000", and any of these gives the
                // default; zero or a negative number parses and is returned unchanged.
                if (int.TryParse(eventLogCollectionParameterOverride, out eventLogCollectionParameterOverrideValue))
                {
                    return eventLogCollectionParameterOverrideValue;
                }
                else
                {
                    // default 30 MB.
                    return 30 * 1000 * 1000; 
                }
            }
        }

        public static int MaxByteSizeOfIisLogFiles
        {
            get
            {
                var iisLogCollectionSizeParameterOverride = ConfigurationManager.AppSettings["MaxByteSizeOfIisLogFiles"];
                int iisLogCollectionSizeParameterOverrideValue;
                // The default of 500 * 1000 * 1000 = 500,000,000 is below int.MaxValue, so the
                // product does not overflow.
                if (int.TryParse(iisLogCollectionSizeParameterOverride, out iisLogCollectionSizeParameterOverrideValue))
                {
                    return iisLogCollectionSizeParameterOverrideValue;
                }
                else
                {
                    // default 500 MB.
                    return 500 * 1000 * 1000; 
                }
            }
        }

        public const string BundleFilePathOutputKey = "path";
    }

}
