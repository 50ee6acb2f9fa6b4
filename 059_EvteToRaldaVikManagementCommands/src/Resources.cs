/*
 * Supplies the shutdown-computer command's localized texts. Each property passes its own name to
 * one static ResourceManager and reads the string for the current UI culture, falling back to the
 * neutral resources.
 */
using System.Globalization;
using System.Resources;

namespace EvteTo.RaldaVik.Management.Commands.ShutdownComputer
{
    /// <summary>
    /// The strings of the shutdown-computer command (Resources.resx).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name has to equal the embedded resources name. A mismatch throws
        /// MissingManifestResourceException on the first property read.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("EvteTo.RaldaVik.Management.Commands.ShutdownComputer.Resources", typeof(Resources).Assembly);

        internal static string InvalidCommandParameterErrorMessage { get { return GetString("InvalidCommandParameterErrorMessage"); } }

        internal static string ExecutingCommandMessage { get { return GetString("ExecutingCommandMessage"); } }

        internal static string StandardOutput { get { return GetString("StandardOutput"); } }

        internal static string ErrorOutput { get { return GetString("ErrorOutput"); } }

        internal static string AccessDeniedErrorMessage { get { return GetString("AccessDeniedErrorMessage"); } }

        internal static string ExecutionErrorMessage { get { return GetString("ExecutionErrorMessage"); } }

        internal static string ShutdownWaitTimeoutReachedErrorMessage { get { return GetString("ShutdownWaitTimeoutReachedErrorMessage"); } }

        private static string GetString(string name)
        {
            // Returns null when no culture in the fallback chain defines the name.
            return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }
    }
}
