namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Common upgrade command constants
    /// </summary>
    public static class UpgradeCommandConstants
    {
        /// <summary>
        /// The DevExpress filter to use in order to seaerch for the DevExpress directory
        /// </summary>
        public const string DevExpressFilePrefix = "DevExpress*";

        /// <summary>
        /// The DB upgrade executable name
        /// </summary>
        public const string DbUpgradeExecutableName = "DBUpgrade.exe";

        /// <summary>
        /// The server instance DB upgrade pattern
        /// </summary>
        public const string DbUpgradeServerInstanceArgumentsPattern = " -S {0} -d {1}";
            
        /// <summary>
        /// The DB upgrade pattern for encryption
        /// </summary>
        public const string DbUpgradeEncryptionArgumentPattern = " -N ";

        /// <summary>
        /// The DB upgrade pattern for integrated security
        /// </summary>
        public const string DbUpgradeIntegratedSecurityArgumentPattern = " -E ";

        /// <summary>
        /// The DB upgrade pattern for user and password
        /// </summary>
        public const string DbUpgradeUserAndPasswordArgumentsPattern = " -U {0} -P {1}";

        /// <summary>
        /// Xml configuration node name of the system settings file.
        /// </summary>
        public const string ConfigurationNodeName = "configuration";

        /// <summary>
        /// Xml configuration node name of the system settings file.
        /// </summary>
        public const string ConnectionStringNodeName = "connectionStrings";

        /// <summary>
        /// Command execution timeout value in seconds.
        /// </summary>
        public const int StartStopServiceTimeout = 300; // Five minutes

        /// <summary>
        /// Pattern for the path of a nested xml configuration node.
        /// </summary>
        public const string ConnectionNodeNamesPattern = "{0}/{1}";

        /// <summary>
        /// SQL user name password pattern.
        /// </summary>
        public const string SqlUserNamePasswordPattern = "-su {0} -sp {1}";

        /// <summary>
        /// User name password
        /// </summary>
        public const string UserNamePasswordPattern = "-u {0} -p {1}";

        /// <summary>
        /// upper User name password
        /// </summary>
        public const string UpperUserNamePasswordPattern = "-U {0} -P {1}";

        /// <summary>
        /// regex match
        /// </summary>
        public const string SearchPattern = "\\s+-(p|P)\\s+\\S+.*?";

        /// <summary>
        /// replace
        /// </summary>
        public const string ReplacedString = " -p ****** ";

        /// <summary>
        /// regex match to remove register solution user password
        /// </summary>
        public const string SearchPatternRegisterSolutionUser = "-cp\\s*\\S+.*?";

        /// <summary>
        /// Replace for register solution user 
        /// </summary>
        public const string RegisterSolutionUserReplacedString = "-cp ****** ";

        /// <summary>
        /// regex match to remove register solution user password for SQL
        /// </summary>
        public const string SearchPatternRegisterSqlSolutionUser = "-sp\\s*\\S+.*?";

        /// <summary>
        /// Replace for register solution SQL user
        /// </summary>
        public const string RegisterSolutionUserSqlReplacedString = "-sp ****** ";

        /// <summary>
        /// deploy file name.
        /// </summary>
        public const string DeployFileName = "DeployRepository.xml";

        /// <summary>
        /// update repo target name
        /// </summary>
        public const string UpdateRepoTargetName = "UpdateRepo";

        /// <summary>
        /// install repo model target name
        /// </summary>
        public const string InstallModelsTargetName = "InstallRepoModel";

        /// <summary>
        /// install repo workflows target name.
        /// </summary>
        public const string InstallModelDataTargetName = "InstallRepoAWSE";

        /// <summary>
        /// rollback cdk workflows. 
        /// </summary>
        public const string RollbackCdkWorkflows = "CdkWorkflowRollback";

        /// <summary>
        /// VA final registration target name
        /// </summary>
        public const string VAFinalRegistrationTargetName = "VARegistrationFinalSteps";

        /// <summary>
        /// upgrade blueprints target name.
        /// </summary>
        public const string UpgradeBlueprintsTargetName = "UpgradeBlueprints";

        /// <summary>
        /// local machine domain.
        /// </summary>
        public const string LocalMachineDomain = ".";

        /// <summary>
        /// upgrade approvals target name.
        /// </summary>
        public const string UpgradeApprovalsEntitlementsTargetName = "UpgradeApprovalsEntitlements";

        /// <summary>
        /// update solution user command text
        /// </summary>
        public const string UpdateSolutionUserCommand = "UpdateSolutionUserCertificate -v";
    }
}
