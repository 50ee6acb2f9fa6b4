/*
 * Supplies the run-prereq command's localized message texts. Each property asks one shared
 * ResourceManager for the string of its own name in the current UI culture. Nothing is cached
 * here, so every read repeats the lookup, and a change of CurrentUICulture shows up on the next
 * read.
 */
namespace EvteTo.RaldaVik.Management.Commands.Prerequisites
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of the run-prereq command (RunPrerequisitesStrings.resx).
    /// </summary>
    internal static class RunPrerequisitesStrings
    {
        /// <summary>
        /// The base name must match the embedded resources name in this assembly. If it does not,
        /// the first read of any property throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("EvteTo.RaldaVik.Management.Commands.Prerequisites.RunPrerequisitesStrings", typeof(RunPrerequisitesStrings).Assembly);

        internal static string NoValidEndpointsFoundMessage { get { return GetString("NoValidEndpointsFoundMessage"); } }

        internal static string ExecutingFixesMessage { get { return GetString("ExecutingFixesMessage"); } }

        internal static string ExecutingChecksMessage { get { return GetString("ExecutingChecksMessage"); } }

        internal static string FixFailedMessage { get { return GetString("FixFailedMessage"); } }

        internal static string FixFailedDescription { get { return GetString("FixFailedDescription"); } }

        internal static string PrerequisiteFailedMessage { get { return GetString("PrerequisiteFailedMessage"); } }

        internal static string PrerequisiteFailedDescription { get { return GetString("PrerequisiteFailedDescription"); } }

        internal static string FixAppliedMessage { get { return GetString("FixAppliedMessage"); } }

        private static string GetString(string name)
        {
            // If the current culture has no entry for the name, the lookup falls back through
            // parent cultures to the neutral resources. It returns null if none has the name.
            return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }
    }
}
