namespace WellaNor.Tools.PrereqChecker
{
    /// <summary>
    /// Prereq checker constants.
    /// </summary>
    public static class PrereqCheckerConstants
    {
        /// <summary>
        /// PrereqCheckerResult output key.
        /// </summary>
        public const string PrereqCheckerResultOutputKey = "PrereqCheckerResults";

        /// <summary>
        /// JavaInstallFile parameter name.
        /// </summary>
        public const string JavaInstallFileParameterName = "JavaInstallFile";

        /// <summary>
        /// JavaMinVersion parameter name.
        /// </summary>
        public const string JavaMinVersionParameterName = "JavaMinVersion";

        /// <summary>
        /// JavaMinBuild parameter name.
        /// </summary>
        public const string JavaMinBuildParameterName = "JavaMinBuild";

        /// <summary>
        /// PowershellMinVersion parameter name.
        /// </summary>
        public const string JavaPowerShellMinVersionParameterName = "PowershellMinVersion";

        /// <summary>
        /// VAMI Thumbprint parameter name.
        /// </summary>
        public const string VamiThumbprintParameterName = "VamiThumbprint";

        /// <summary>
        /// VirtualAppResource Download Location.
        /// </summary>
        public const string VirtualAppResourceDownloadLocation = @"/installer/{0}";

        /// <summary>
        /// Default Website Port value.
        /// </summary>
        public const string DefaultWebsitePort = "80";

        /// <summary>
        /// Default Website name.
        /// </summary>
        public const string DefaultWebsiteName = "Default Web Site";

        /// <summary>
        /// Default root location.
        /// </summary>
        public const string DefaultRootLocation = @"C:\Inetpub";

        /// <summary>
        /// Default log location.
        /// </summary>
        public const string DefaultLogLocation = @"C:\Inetpub\Log";

        /// <summary>
        /// Default web location.
        /// </summary>
        public const string DefaultWebFileLocation = @"C:\Inetpub\WWWRoot";

        /// <summary>
        /// Default web database instance.
        /// </summary>
        public const string DefaultDatabaseInstance = "localhost";

        /// <summary>
        /// Default PowerShell minimum version.
        /// </summary>
        public const string DefaultPowerShellMinimumVersion = "3.0";

        /// <summary>
        /// Java install.
        /// </summary>
        public const string JavaInstallFileName = @"jre-win64.zip";
    }
}
