/*
 * Log bundle parameters whose UploadPath starts as the default log directory; callers may reassign
 * it afterwards.
 */
namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    public class LogBundleParameters : CollectBundleParameters
    {
        public LogBundleParameters()
        {
            // Overrides the base parameters here.
            UploadPath = Config.DefaultLogBundlePath;
        }
    }
}
