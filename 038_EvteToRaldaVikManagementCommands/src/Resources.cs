/*
 * Typed accessors for the localized strings of the log bundling commands, each looked up by its
 * key in the embedded Resources table.
 */
namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of the log bundling commands (Resources.resx).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name in this assembly, or lookups
        /// throw. Each GetString call reads the current UI culture, so a culture change shows on
        /// the next access; an unknown key returns null.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("EvteTo.RaldaVik.Management.Commands.LogBundling.Resources", typeof(Resources).Assembly);

        internal static string ErrorWhileReadingLogFile
        {
            get { return ResourceManager.GetString("ErrorWhileReadingLogFile", CultureInfo.CurrentUICulture); }
        }

        internal static string ErrorWhileReachingLogFile
        {
            get { return ResourceManager.GetString("ErrorWhileReachingLogFile", CultureInfo.CurrentUICulture); }
        }

        internal static string ErrorWhileReadingEventSourceLogFile
        {
            get { return ResourceManager.GetString("ErrorWhileReadingEventSourceLogFile", CultureInfo.CurrentUICulture); }
        }

        internal static string FileTooLongError
        {
            get { return ResourceManager.GetString("FileTooLongError", CultureInfo.CurrentUICulture); }
        }

        internal static string LogCollectionErrorsFileName
        {
            get { return ResourceManager.GetString("LogCollectionErrorsFileName", CultureInfo.CurrentUICulture); }
        }
    }
}
