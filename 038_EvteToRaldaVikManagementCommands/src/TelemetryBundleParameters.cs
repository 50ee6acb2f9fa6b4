/*
 * Telemetry bundle parameters whose UploadPath starts as the default telemetry directory; callers
 * may reassign it afterwards.
 */
namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    public class TelemetryBundleParameters: CollectBundleParameters
    {
        public TelemetryBundleParameters()
        {
            // Overrides the base parameters here.
            UploadPath = Config.DefaultTelemetryBundlePath;
        }
    }
}
