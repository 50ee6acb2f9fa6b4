/*
 * Defines string constants used as parameter keys and file names, plus an enum of file kinds with
 * fixed integer values. HotfixServicesCommand reads its restart action through the key declared
 * here.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall
{
    /// <summary>
    /// Constants used by Hotfix Install command.
    /// </summary>
    public static class HotfixInstallerConstants
    {
        /// <summary>
        /// Parameter key whose value HotfixServicesCommand checks against and parses into a
        /// RestartOption.
        /// </summary>
        public const string RestartRaldaVikAction = "ACTION";
        public const string ConfigFileName = "web.config";
        public const string RepositoryUtilExeName = "Repoutil.exe";

        public const string HotfixName = "HotfixName";

        public const string HotfixFileList = "HotfixFileNames";

        public const string DBParameterName = "DBParameterName";
        public const string HotfixDownloadLocation = "HotfixDownloadLocation";

        public const string FileName = "FileName";

        public const string BackupDirectoryPath = "BackupDirectoryPath";

        public const string SourceFileName = "Source";
        public const string DestinationFileName = "Destination";

        public const string HotfixExtractPath = "HotfixExtractPath";
        public const string RepoFileType = "RepoFileType";
        public const string RepositorySourceFolder = "RepositorySourceFolder";
        public const string DatabaseName = "DatabaseName";
        public const string DatabaseInstanceName = "DatabaseInstanceName";
        public const string ShellCommand = "Command";
    }

    /// <summary>
    /// File Extension Type
    /// </summary>
    public enum RepoDeployFileType
    { 
        /// <summary>
        /// Explicit numbers pin each member's integer value, so stored or cast numbers keep their
        /// meaning even if members are reordered or new ones inserted.
        /// </summary>
        Assembly     = 0,
        Workflow     = 1,
        Event        = 2,
        Model        = 3,
        Cafe         = 4
    }
}
