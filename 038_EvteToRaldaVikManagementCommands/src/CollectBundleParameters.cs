using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    /// <summary>
    /// Base for log and telemetry bundle parameters; UploadPath stays null unless a derived
    /// constructor or caller sets it.
    /// </summary>
    public class CollectBundleParameters: RaldaVikCommandParameters
    {
        /// <summary>
        /// The requestor of the Log Bundle request.
        /// </summary>
        public string Requestor { get; set; }

        /// <summary>
        /// The path where the collected log bundle would be uploaded or saved.
        /// </summary>
        public string UploadPath { get; set; }
    }
}
