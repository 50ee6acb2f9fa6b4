namespace EvteTo.RaldaVik.Utilities
{
    using System.IO;

    /// <summary>
    /// Contains constants used in the installer commands.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// Path for certs stored in the Personal store (also known as Local Computer\Personal).
        /// </summary>
        public const string PersonalStoreName = "Personal";

        /// <summary>
        /// Path for certs stored in the Personal\Trusted People store (also known as Local Computer\Personal\Trusted People).
        /// </summary>
        public const string TrustedPeopleStoreName = "Trusted People";

        /// <summary>
        /// Cafe Vcac config file name.
        /// </summary>
        public const string CafeVcacConfigFileName = "Vcac-Config.exe.config";

        /// <summary>
        /// Vcac config tool file name.
        /// </summary>
        public const string VcacConfigToolFileName = "vCAC-Config.exe";

        /// <summary>
        /// Config tool folder name.
        /// </summary>
        public const string ConfigToolFolderName = "ConfigTool";

        /// <summary>
        /// The status completed final.
        /// </summary>
        public const string StatusCompleted = "completed";

        /// <summary>
        /// The status failed final.
        /// </summary>
        public const string StatusFailed = "failed";

        /// <summary>
        /// The command executed successfully.
        /// </summary>
        public const string CommandCompletedProgressPercentage = "100";

        /// <summary>
        /// The commands package metadata file name.
        /// </summary>
        public const string CommandsMetadataFileName = "commands-package.xml";
    }
}
