using WellaNor.Common.Parsing;

namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    /// <summary>
    /// Arguments specific for this binary - RaldaVikInstaller.exe.
    /// </summary>
    public static class LocalArguments
    {
        /// <summary>
        /// The index name for InstallFolder parameter.
        /// </summary>
        public static readonly string InstallFolderIndex = "InstallFolder";

        /// <summary>
        /// The index name for InstallLocation parameter.
        /// </summary>
        public static readonly string InstallLocationIndex = "InstallLocation";

        /// <summary>
        /// The index name for thumbprint parameter (VAMI).
        /// </summary>
        public static readonly string VirtualApplianceManagementInterfaceThumbprintIndex = "VamiThumbprint";

        /// <summary>
        /// Builds a fresh argument definition for the VAMI thumbprint, reachable as either "-vamit"
        /// or "--VamiThumbprint" and stored under VamiThumbprintIndex.
        /// </summary>
        public static CommandLineArgument VirtualApplianceManagementInterfaceThumbprint()
        {
            // RequireArgument with TakesValue means the flag may be omitted, but if given it must
            // carry a value.
            return new CommandLineArgument
            {
                IndexName = LocalArguments.VirtualApplianceManagementInterfaceThumbprintIndex,
                CommandFlags =
                {
                    "-vamit",
                    "--VamiThumbprint",
                }, // Specify the names of the additional flags to identify this argument.
                HelpMessage = RaldaVikInstallerStrings.VamiThumbprintHelpMessage, // Displayed in Help message.
                RequireArgument = true, // If the argument is passed, it has to be set
                TakesValue = true, // Accepts value
            };
        }
    }
}
