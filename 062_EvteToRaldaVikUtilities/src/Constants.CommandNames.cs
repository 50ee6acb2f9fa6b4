/*
 * Collects, in the shared static partial class Constants, the add-in folder name, one string
 * constant per management command and two parameter names. Every command name is a lowercase,
 * hyphen-separated value. Each is a compile-time const, so its text is copied into any assembly
 * that uses it, and a changed value only takes effect once those assemblies are rebuilt.
 */
namespace EvteTo.RaldaVik.Utilities
{
    /// <summary>
    /// Contains constants used in the vCAC Management Commands
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// The directory name where commands must be placed.
        /// <remarks>
        /// Must be kept in sync with the installer.
        /// </remarks>
        /// </summary>
        public const string AddinDirectoryName = "Management.Commands.AddIns";

        #region Command names
        /// <summary>
        /// Identifiers and values do not always match word for word, so search by the quoted text
        /// when tracing a command; for example, the value for RestartWebServicesCommandName adds
        /// "raldavik".
        /// </summary>
        public const string RunPrerequisitesCommandName = "run-prereq";

        public const string InstallCertificateCommandName = "install-certificate";

        public const string InstallDatabaseCommandName = "install-db";

        public const string InstallWebCommandName = "install-web";

        public const string InstallManagerServiceCommandName = "install-manager-service";

        public const string InstallDemCommandName = "install-dem";

        public const string InstallAgentCommandName = "install-agent";

        public const string MigrateNodeCommandName = "migrate-node";

        /// <summary>
        /// Two migration commands share the "migration-" prefix, while the node migration itself is
        /// "migrate-node", so matching on "migration-" alone leaves that one out.
        /// </summary>
        public const string MigrationValidateNodeCommandName = "migration-validate-node";

        public const string MigrationCloneDatabaseCommandName = "migration-clone-database";

        public const string RunValidationsCommandName = "run-validations";

        public const string UpgradeManagementAgentCommandName = "upgrade-management-agent";

        public const string UpgradeServerCommandName = "upgrade-server";

        public const string UpgradeDemCommandName = "upgrade-dem";

        public const string UpgradeAgentCommandName = "upgrade-agent";

        public const string ToggleManagerServiceFailoverModeCommandName = "toggle-manager-service-failover-mode";

        /// <summary>
        /// The identifier spells RaldaVik with a capital V, but the value is lowercase, like every
        /// command name here.
        /// </summary>
        public const string ToggleRaldaVikMaintenanceModeCommandName = "toggle-raldavik-maintenance-mode";

        public const string LogBundleCommandName = "log-bundle";
        
        public const string TelemetryBundleCommandName = "telemetry-bundle";

        public const string RestartWebServicesCommandName = "restart-raldavik-web-services";

        public const string RestartManagerServiceCommandName = "restart-raldavik-manager-service";

        /// <summary>
        /// The value carries a "-with-appliance" suffix that the identifier leaves out.
        /// </summary>
        public const string ReinitiateTrustCommandName = "reinitiate-trust-with-appliance";

        public const string ComponentRegistryCertificateChangedCommandName = "component-registry-certificate-changed";

        public const string ChangeRaldavikWebBindingCommandName = "change-raldavik-web-binding";

        public const string GetManagerServiceAddressCommandName = "get-manager-service-address";

        /// <summary>
        /// Last command name; the constants after this region are parameter names, not commands.
        /// </summary>
        public const string ShutdownComputerCommandName = "shutdown-computer";
        #endregion

        /// <summary>
        /// Is Validation early stage of upgrade parameter.
        /// </summary>
        public const string IsValidation = "IsValidation";

        #region Scripts
        /// <summary>
        /// Script Name Parameter.
        /// </summary>
        public const string ScriptNameParameter = "ScriptName";
        #endregion
    }
}
