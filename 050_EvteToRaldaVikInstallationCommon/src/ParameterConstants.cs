/*
 * Gathers the uppercase names used for installation parameters, covering folders, log locations,
 * service account credentials, server connection details and component details, so every use of a
 * name refers to one shared constant.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public static class ParameterConstants
    {
        public const string InstallerFolder = "INSTALL_FOLDER";
        public const string InstallLocation = "INSTALL_LOCATION";
        public const string InstallFeatureList = "INSTALL_FEATURES";
        public const string TempFolder = "TEMP_FOLDER";
        public const string VcacInstallLogPath = "VCAC_INSTALL_LOG_PATH";
        public const string VcacInstallLogFileName = "VCAC_INSTALL_LOG_FILENAME";
        public const string ServiceUserName = "SERVICE_USER_NAME";
        /// <summary>
        /// The C# name ends in Password while the string value ends in USER_PASSWORD, so the two
        /// spellings differ.
        /// </summary>
        public const string ServicePassword = "SERVICE_USER_PASSWORD";
        /// <summary>
        /// These three members have a LogInsightServer prefix in C#, but their string values start
        /// with just SERVER_.
        /// </summary>
        public const string LogInsightServerHost = "SERVER_HOST";
        public const string LogInsightServerProtocol = "SERVER_PROTOCOL";
        public const string LogInsightServerPort = "SERVER_PORT";
        public const string ComponentType = "COMPONENT_TYPE";
        public const string ComponentName = "COMPONENT_NAME";
        public const string ComponentOperation = "OPERATION";
    }
}
