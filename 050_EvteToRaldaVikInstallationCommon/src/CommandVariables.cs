namespace EvteTo.RaldaVik.Installation.Common
{
    /// <summary>
    /// Names of the values every installer command-line template takes: the folder holding the
    /// downloaded installer and the folder and file name of the installation log.
    /// </summary>
    public static class CommandVariables
    {
        public const string InstallFolder = "INSTALL_FOLDER";
        public const string LogFolder = "VCAC_INSTALL_LOG_PATH";
        public const string LogFileName = "VCAC_INSTALL_LOG_FILENAME";
    }
}
