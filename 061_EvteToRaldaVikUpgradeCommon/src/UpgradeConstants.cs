/*
 * Holds the fixed text an upgrade run uses, grouped by component: step labels, format strings for
 * per-component steps, progress factor keys, setup and template file names for each agent kind, an
 * XPath for a configuration node and default retry settings. The groups are nested static classes
 * with no behaviour, so values are read directly, for example UpgradeConstants.Agent.StopAgents.
 * Every nested class is internal, so its public members can be reached only inside this assembly
 * even though the outer class is public.
 */
using System;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    public static class UpgradeConstants
    {
        /// <summary>
        /// Labels and keys shared by every component. UninstallComponent, InstallComponent and
        /// UpgradeComponent are composite format strings with two placeholders, so
        /// string.Format(UpgradeComponent, "A", "B") yields "Upgrade A - B".
        /// </summary>
        internal static class Common
        {
            public const string Validate = "Validate";
            public const string ValidateParameters = "Validate parameters";
            public const string PreUpgrade = "Pre-Upgrade";
            public const string UpdateConfiguration = "Update configuration";
            public const string BackupConfigFiles = "Backup configuration files";
            public const string BackupNewConfigFiles = "Backup new configuration files";
            public const string UninstallComponent = "Uninstall {0} - {1}";
            public const string InstallComponent = "Install {0} - {1}";
            public const string UpgradeComponent = "Upgrade {0} - {1}";
            /// <summary>
            /// Progress factor keys. Each combined key is the single keys joined by a comma and a
            /// space, e.g. ComponentProgressFactor plus OptionalParameterProvidedFactor gives
            /// "ComponentsCount, OptionalParameterProvided". The combined literals are written out
            /// in full, so renaming a single key leaves the combined ones unchanged.
            /// </summary>
            public const string OptionalParameterProvidedFactor = "OptionalParameterProvided";
            public const string OptionalParameterNotProvidedFactor = "OptionalParameterNotProvided";
            public const string ComponentProgressFactor = "ComponentsCount";
            public const string ComponentProgressAndOptionalParameterProviderFactor = "ComponentsCount, OptionalParameterProvided";
            public const string ComponentProgressAndOptionalParameterNotProviderFactor = "ComponentsCount, OptionalParameterNotProvided";
            /// <summary>
            /// Default number of retry attempts, meant to be read together with
            /// DefaultRetryInterval below.
            /// </summary>
            public const int DefaultRetryAttempts = 3;
            /// <summary>
            /// Declared static readonly rather than const because C# does not allow a TimeSpan
            /// constant. The value is five seconds.
            /// </summary>
            public static readonly TimeSpan DefaultRetryInterval = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Agent step labels, progress keys and, for each agent kind, a setup name with its
        /// template and comment file names. The progress keys follow the same comma-joined pattern
        /// as in Common, but with an Agents prefix.
        /// </summary>
        internal static class Agent
        {
            public const string ComponentName = "Agent";
            public const string Validate = "Agent upgrade validation";
            public const string PreUpgrade = "Agent preupgrade";
            public const string BackupConfig = "Backup agent configuration";
            public const string BackupNewConfig = "Backup new agent configuration";
            public const string ConfigurationUpdate = "Update agent configuration";
            public const string UninstallAgent = "Uninstall agent";
            public const string InstallAgent = "Install agent";
            public const string UpgradeAgent = "Upgrade agent";
            public const string AgentProgressFactor = "Agents";
            public const string AgentProgressWithOptionalParameterFactor = "Agents, AgentsOptionalParameterProvided";
            public const string AgentProgressWithoutOptionalParameterFactor = "Agents, AgentsOptionalParameterNotProvided";
            public const string AgentOptionalParameterProvidedFactor = "AgentsOptionalParameterProvided";
            public const string AgentOptionalParameterNotProvidedFactor = "AgentsOptionalParameterNotProvided";
            public const string StopAgents = "Stop agents";
            public const string StartAgents = "Start agents";

            /// <summary>
            /// Each agent kind has a triple: setup name, template file and comment file. Casing
            /// differs between the setup name and the file names (TestAgent versus testAgent), so
            /// one cannot be derived from another by plain substitution. Each string is used
            /// exactly as written.
            /// </summary>
            public const string AgentTestInstallName = "vCAC-TestAgent-Setup";
            public const string AgentTestInstallTemplateFileName = "vCAC-testAgent-Setup.Template.txt";
            public const string AgentTestInstallTemplateCommentFileName = "vCAC-testAgent-Setup.Comment.txt";

            public const string AgentWmiInstallName = "vCAC-WmiAgent-Setup";
            public const string AgentWmiInstallTemplateFileName = "vCAC-wmiAgent-Setup.Template.txt";
            public const string AgentWmiInstallTemplateCommentFileName = "vCAC-wmiAgent-Setup.Comment.txt";

            public const string AgentvSphereInstallName = "vCAC-VSphereAgent-Setup";
            public const string AgentvSphereInstallTemplateFileName = "vCAC-vSphereAgent-Setup.Template.txt";
            public const string AgentVsphereInstallTemplateCommentFileName = "vCAC-vSphereAgent-Setup.Comment.txt";

            public const string AgentEpiInstallName = "vCAC-EpiPowerShellAgent-Setup";
            public const string AgentEpiInstallTemplateFileName = "vCAC-epiAgent-Setup.Template.txt";
            public const string AgentEpiInstallTemplateCommentFileName = "vCAC-epiAgent-Setup.Comment.txt";

            public const string AgentVdiInstallName = "vCAC-VdiPowerShellAgent-Setup";
            public const string AgentVdiInstallTemplateFileName = "vCAC-vdiAgent-Setup.Template.txt";
            public const string AgentVdiInstallTemplateCommentFileName = "vCAC-vdiAgent-Setup.Comment.txt";

            public const string AgentXenInstallName = "vCAC-XenAgent-Setup";
            public const string AgentXenInstallTemplateFileName = "vCAC-xenAgent-Setup.Template.txt";
            public const string AgentXenInstallTemplateCommentFileName = "vCAC-xenAgent-Setup.Comment.txt";

            public const string AgentHyperVInstallName = "vCAC-HyperVAgent-Setup";
            public const string AgentHyperVInstallTemplateFileName = "vCAC-hyperVAgent-Setup.Template.txt";
            public const string AgentHyperVInstallTemplateCommentFileName = "vCAC-hyperVAgent-Setup.Comment.txt";
        }

        /// <summary>
        /// Dem labels and progress keys, parallel to the Agent group. The progress keys carry a
        /// Dems prefix, and there are no per-kind setup file names.
        /// </summary>
        internal static class Dem
        {
            public const string ComponentName = "Dem";
            public const string DemProgressFactor = "Dems";
            public const string DemProgressWithOptionalParameterFactor = "Dems, DemsOptionalParameterProvided";
            public const string DemProgressWithoutOptionalParameterFactor = "Dems, DemsOptionalParameterNotProvided";
            public const string DemOptionalParameterProvidedFactor = "DemsOptionalParameterProvided";
            public const string DemOptionalParameterNotProvidedFactor = "DemsOptionalParameterNotProvided";
            public const string Validate = "Dem upgrade validation";
            public const string PreUpgrade = "Dem preupgrade";
            public const string BackupConfig = "Backup Dem configuration";
            public const string BackupNewConfig = "Backup new Dem configuration";
            public const string ConfigurationUpdate = "Update Dem configuration";
            public const string UninstallDem = "Uninstall Dem";
            public const string InstallDem = "Install Dem";
            public const string UpgradeDem = "Upgrade Dem";
            public const string StopDems = "Stop Dems";
            public const string StartDems = "Start Dems";
        }

        /// <summary>
        /// Server upgrade constants. The first block holds component names that are separate from
        /// the step labels further down. For example, BlueprintComponentName is "UpgradeBlueprints"
        /// while the Blueprints step label is a different string, so a name and its label are not
        /// interchangeable.
        /// </summary>
        internal static class Server
        {
            public const string CatalogTypeComponentName = "UpgradeCatalogTypes";
            public const string ArchiveComponentName = "UpgradeArchiveDays";
            public const string BlueprintComponentName = "UpgradeBlueprints";
            public const string ReservationComponentName = "UpgradeReservations";
            public const string EntitlementsComponentName = "UpgradeEntitlements";
            public const string UpgradeFlagComponentName = "UpgradeFlag";

            /// <summary>
            /// Name of a registry value, not a step label.
            /// </summary>
            public const string ServerComponentVersionRegistryName = "Version";

            public const string ComponentName = "Server";
            public const string Validate = "Validate server upgrade";
            public const string UpgradeAdminWebSite = "Upgrade website";
            public const string UpgradeBackupRepositoryConfigurationFile = "Backup Repository configuration";
            public const string UpgradeBackupManagerServiceConfigurationFile = "Backup Manager Service configuration";
            public const string UpgradeVcacServerInstall = "Upgrade server component files";
            public const string UpgradeComponentsDataInRegistry = "Upgrade server components data in registry";
            public const string UpgradeDatabase = "Upgrade database";
            public const string UpdateWebRepository = "Update Repository configuration";
            public const string UpdateManagerServiceConfig = "Update Manager Service configuration";
            public const string UpdateAdminSiteConfiguration = "Update Website configuration";
            public const string UpgradeModelManagerData = "Upgrade Model Manager Data";
            public const string UpgradeWapi = "Upgrade Wapi";
            public const string UpgradeCatalogTypes = "Upgrade Catalog types";
            public const string UpgradeArchiveDays = "Upgrade archive days";
            public const string UpdateBlueprints = "Upgrade Bluprints";
            public const string UpgradeReservations = "Upgrade Reservations";
            public const string UpgradeApprovalsEntitlements = "Upgrade Approvals Entitlements";
            public const string SetupUpgradeFlag = "Setup Upgrade Flag";
        }

        /// <summary>
        /// Wapi constants. RepositoryConfigPath holds the same XPath as the private
        /// RepositoryConfigPath in UpgradeExtensions, which is the copy the Wapi configure step
        /// actually writes through. Editing one does not change the other.
        /// </summary>
        internal static class Wapi
        {
            public const string ComponentName = "Wapi";
            public const string WapiProgressFactor = "Wapis";
            /// <summary>
            /// Selects the add element under appSettings whose key attribute equals
            /// repositoryAddress. That element's value attribute holds the repository address.
            /// </summary>
            public const string RepositoryConfigPath = "/configuration/appSettings/add[@key='repositoryAddress']";
            public const string BackupConfig = "Backup Wapi configuration";
            public const string ConfigurationUpdate = "Update Wapi configuration";
            public const string UpdateRegistry = "Update registry";
            public const string UpgradeWapis = "Upgrade Wapi";
        }
    }
}
