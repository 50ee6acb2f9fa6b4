/*
 * Upgrades the server role: it picks the installed server components that the version
 * specification accepts, backs up their configuration files and runs the server installer for the
 * matching features. It then updates registry paths, the database, configuration files, services
 * and data migrations in the fixed order set by Upgrade. Five registry-backed ServerComponent
 * entries track migration steps by storing their own Version under the server registry key.
 * Components, database parameters and the progress manager are Lazy values created in Initialize,
 * so members need Initialize to have run first. Rollback-enabled copies and renames are logged in
 * fileHistories, which OnPostUpgrade replays when the run did not complete.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;
using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;
using CommonUtility = EvteTo.RaldaVik.Utilities.CommonUtilityHelper;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Each upgrade step carries a ProgressAttribute and ends with ReportProgress outside its
    /// component check, so progress advances once per step even when the step has nothing to do.
    /// </summary>
    public class ServerUpgradeV2 : UpgradeBase<ServerUpgradeParameters, InstallBasicServerSettings>
    {
        /// <summary>
        /// Server key in the 32-bit (Wow6432Node) registry view. The five migration entries live in
        /// subkeys named after them, and UpgradeComponentsDataInRegistry writes
        /// ConfigToolInstallRootPath directly under this key.
        /// </summary>
        private const string ServerRegistryKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server";

        /// <summary>
        /// Service name passed only to GetWindowsServiceStartupType; the running check and the
        /// restart use CommonStrings.ManagerServiceWindowsServiceName instead.
        /// </summary>
        private const string ManagerServiceName = "EvteTo vCloud Automation Center Service";

        /// <summary>
        /// Kind of file change recorded in fileHistories. RevertBackupFiles deletes the target of a
        /// Copy and renames the target of a Move back to its source.
        /// </summary>
        private enum FileActionOperation
        {
            Move,
            Copy
        }

        /// <summary>
        /// Registry-backed component with no installed files of its own. Its Version comes from a
        /// Version string value in its own registry key, and ChangeVersion writes it back, which
        /// lets a migration step record the release it finished for.
        /// </summary>
        protected abstract class ServerComponent : InstallBasicServerSettings
        {
            protected ServerComponent(ComponentInfo component)
                : base(component)
            {
                if (this.RegistryVersion != null)
                {
                    this.Version = this.RegistryVersion;
                }
                else
                {
                    this.Version = new Version(0, 0, 0, 0);
                }
            }

            protected Version RegistryVersion
            {
                get
                {
                    Version value = null;
                    var data = null as string;

                    if (CommonUtility.IsLocalRegistryKeyExists(this.RegistryKey) &&
                        CommonUtility.GetLocalRegistryValue(this.RegistryKey,
                            "Version",
                            RegistryValueKind.String,
                            out data) &&
                        !string.IsNullOrEmpty(data))
                    {
                        value = new Version(data);
                    }

                    return value;
                }
            }

            /// <summary>
            /// The registry key is created first; if that fails, &amp;&amp; skips the base
            /// condition change and false is returned.
            /// </summary>
            public override bool ChangeCondition(ComponentCondition state)
            {
                return this.CreateRegistryKeyIfNotExists() && base.ChangeCondition(state);
            }

            public bool ChangeVersion(Version version)
            {
                return this.CreateRegistryKeyIfNotExists() &&
                       CommonUtility.SetLocalRegistryValue(this.RegistryKey,
                           "Version",
                           RegistryValueKind.String,
                           version.ToString());
            }

            /// <summary>
            /// True when the key already exists or could be created; the existence check avoids a
            /// create call on every write.
            /// </summary>
            protected virtual bool CreateRegistryKeyIfNotExists()
            {
                return CommonUtility.IsLocalRegistryKeyExists(this.RegistryKey) ||
                       CommonUtility.TryCreateLocalRegistryKey(this.RegistryKey);
            }
        }

        protected class CatalogTypeComponent : ServerComponent
        {
            public CatalogTypeComponent(ComponentInfo component)
                : base(component)
            {
            }

            /// <summary>
            /// Builds the entry from the given version with a registry path under ServerRegistryKey
            /// named after the migration; the sibling Initialize methods differ only in that name
            /// and the type they return.
            /// </summary>
            public static CatalogTypeComponent Initialize(Version version)
            {
                var type = new ComponentInfo("UpgradeCatalogTypes",
                    ComponentTypes.VCac,
                    version,
                    null,
                    Path.Combine(ServerRegistryKey, "UpgradeCatalogTypes"));

                return new CatalogTypeComponent(type);
            }
        }

        protected class ArchiveComponent : ServerComponent
        {
            public ArchiveComponent(ComponentInfo component)
                : base(component)
            {
            }

            public static ArchiveComponent Initialize(Version version)
            {
                // The subkey path is Path.Combine of the server key and the entry name, giving the
                // server key followed by a backslash and UpgradeArchiveDays.
                var type = new ComponentInfo("UpgradeArchiveDays",
                    ComponentTypes.VCac,
                    version,
                    null,
                    Path.Combine(ServerRegistryKey, "UpgradeArchiveDays"));

                return new ArchiveComponent(type);
            }
        }

        protected class BlueprintComponent : ServerComponent
        {
            public BlueprintComponent(ComponentInfo component)
                : base(component)
            {
            }

            public static BlueprintComponent Initialize(Version version)
            {
                var type = new ComponentInfo("UpgradeBlueprints",
                    ComponentTypes.VCac,
                    version,
                    null,
                    Path.Combine(ServerRegistryKey, "UpgradeBlueprints"));

                return new BlueprintComponent(type);
            }
        }

        protected class ReservationComponent : ServerComponent
        {
            public ReservationComponent(ComponentInfo component)
                : base(component)
            {
            }

            public static ReservationComponent Initialize(Version version)
            {
                var type = new ComponentInfo("UpgradeReservations",
                    ComponentTypes.VCac,
                    version,
                    null,
                    Path.Combine(ServerRegistryKey, "UpgradeReservations"));

                return new ReservationComponent(type);
            }
        }

        protected class EntitlementsComponent : ServerComponent
        {
            public EntitlementsComponent(ComponentInfo component)
                : base(component)
            {
            }

            public static EntitlementsComponent Initialize(Version version)
            {
                var type = new ComponentInfo("UpgradeEntitlements",
                    ComponentTypes.VCac,
                    version,
                    null,
                    Path.Combine(ServerRegistryKey, "UpgradeEntitlements"));

                return new EntitlementsComponent(type);
            }
        }

        /// <summary>
        /// One logged file change. The three-argument constructor leaves IsReverseEnabled false,
        /// and RevertBackupFiles ignores entries where it stays false.
        /// </summary>
        private struct FileAction
        {
            public readonly string Source;
            public readonly string Target;
            public readonly FileActionOperation Operation;
            /// <summary>
            /// Set only through the four-argument constructor; the bool overloads of CopyFile and
            /// RenameFile pass their enableRollback argument here.
            /// </summary>
            public readonly bool IsReverseEnabled;

            public FileAction(string source, string target, FileActionOperation operation)
            {
                Source = source;
                Target = target;
                Operation = operation;
                IsReverseEnabled = false;
            }

            public FileAction(string source, string target, FileActionOperation operation, bool enableReverse)
                : this(source, target, operation)
            {
                this.IsReverseEnabled = enableReverse;
            }
        }

        /// <summary>
        /// Connection string and installation path read from one component's configuration;
        /// LoadDatabaseParameters makes both come from the same component.
        /// </summary>
        private struct DatabaseParameters
        {
            public readonly string ConnectionString;
            public readonly string InstallationPath;

            public DatabaseParameters(string connectionString, string installationPath)
            {
                this.ConnectionString = connectionString;
                this.InstallationPath = installationPath;
            }
        }

        /// <summary>
        /// Built with NewVersion. Every filtered accessor below returns null for a component this
        /// specification does not accept, so a rejected component skips its upgrade step.
        /// </summary>
        private Lazy<ComponentSpecification<ComponentInfo>> specification;
        private Lazy<ProgressManager> progressManager;
        private Lazy<ManagementModelDataInstallSettings> dataRepository;
        private Lazy<ManagementModelWebServiceInstallSettings> webRepository;
        private Lazy<AdminWebAppInstallSettings> adminWeb;
        private Lazy<ManagerServiceInstallSettings> managerService;
        private Lazy<MssqlServerInstallSettings> mssqlServer;
        private Lazy<WapiInstallSettings> wapi;
        private Lazy<CatalogTypeComponent> catalogTypeComponent;
        private Lazy<ArchiveComponent> archiveComponent;
        private Lazy<BlueprintComponent> blueprintComponent;
        private Lazy<ReservationComponent> reservationComponent;
        private Lazy<EntitlementsComponent> entitlementsComponent;
        /// <summary>
        /// Log of successful rollback-aware copies and renames, in the order they were made;
        /// created empty in Initialize.
        /// </summary>
        private List<FileAction> fileHistories;
        /// <summary>
        /// Loaded by the first step that reads it and then shared by the database, configuration,
        /// model data, blueprint and entitlement steps, so they all use one connection string.
        /// </summary>
        private Lazy<DatabaseParameters> databaseParameters;

        public ServerUpgradeV2(
            ServerUpgradeParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
            : base(parameters,
                notifyUserEvent,
                notifyDebuggerEvent,
                notifyInstallErrorEvent,
                notifyInstallationFailedEvent)
        {
        }

        /// <summary>
        /// Filtered accessor: null when no component of this type is installed or the specification
        /// rejects it. The matching Installed accessor returns the raw lazy value, which is null
        /// only when no component of the type exists.
        /// </summary>
        protected virtual ManagementModelDataInstallSettings DataRepository
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.dataRepository.Value))
                {
                    return null;
                }

                return this.dataRepository.Value;
            }
        }

        /// <summary>
        /// Unfiltered, for steps that need a path, site or version from a component even when that
        /// component is not being upgraded.
        /// </summary>
        protected virtual ManagementModelDataInstallSettings DataRepositoryInstalled
        {
            get
            {
                return this.dataRepository.Value;
            }
        }

        protected virtual ManagementModelWebServiceInstallSettings WebRepository
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.webRepository.Value))
                {
                    return null;
                }

                return this.webRepository.Value;
            }
        }

        protected virtual ManagementModelWebServiceInstallSettings WebRepositoryInstalled
        {
            get
            {
                return this.webRepository.Value;
            }
        }

        protected virtual AdminWebAppInstallSettings AdminWeb
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.adminWeb.Value))
                {
                    return null;
                }

                return this.adminWeb.Value;
            }
        }

        protected virtual AdminWebAppInstallSettings AdminWebInstalled
        {
            get
            {
                return this.adminWeb.Value;
            }
        }

        protected virtual ManagerServiceInstallSettings ManagerService
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.managerService.Value))
                {
                    return null;
                }

                return this.managerService.Value;
            }
        }

        protected virtual ManagerServiceInstallSettings ManagerServiceInstalled
        {
            get
            {
                return this.managerService.Value;
            }
        }

        protected virtual MssqlServerInstallSettings MssqlServer
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.mssqlServer.Value))
                {
                    return null;
                }

                return this.mssqlServer.Value;
            }
        }

        protected virtual MssqlServerInstallSettings MssqlServerInstalled
        {
            get
            {
                return this.mssqlServer.Value;
            }
        }

        protected virtual WapiInstallSettings Wapi
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.wapi.Value))
                {
                    return null;
                }

                return this.wapi.Value;
            }
        }

        protected virtual WapiInstallSettings WapiInstalled
        {
            get
            {
                return this.wapi.Value;
            }
        }

        protected virtual CatalogTypeComponent CatalogType
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.catalogTypeComponent.Value))
                {
                    return null;
                }

                return this.catalogTypeComponent.Value;
            }
        }

        protected virtual ArchiveComponent Archive
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.archiveComponent.Value))
                {
                    return null;
                }

                return this.archiveComponent.Value;
            }
        }

        protected virtual BlueprintComponent Blueprint
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.blueprintComponent.Value))
                {
                    return null;
                }

                return this.blueprintComponent.Value;
            }
        }

        protected virtual ReservationComponent Reservation
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.reservationComponent.Value))
                {
                    return null;
                }

                return this.reservationComponent.Value;
            }
        }

        protected virtual EntitlementsComponent Entitlement
        {
            get
            {
                if (!this.specification.Value.IsSatisfiedBy(this.entitlementsComponent.Value))
                {
                    return null;
                }

                return this.entitlementsComponent.Value;
            }
        }

        /// <summary>
        /// The six file-based components without the specification filter, nulls removed; used for
        /// the version consistency check and for resetting conditions after a completed upgrade.
        /// </summary>
        protected virtual IReadOnlyCollection<InstallBasicServerSettings> InstalledComponents
        {
            get
            {
                return new List<InstallBasicServerSettings>
                {
                    this.DataRepositoryInstalled,
                    this.WebRepositoryInstalled,
                    this.AdminWebInstalled,
                    this.ManagerServiceInstalled,
                    this.MssqlServerInstalled,
                    this.WapiInstalled
                }.Where(x => x != null).ToList();
            }
        }

        /// <summary>
        /// The five registry-backed entries that passed the specification, nulls removed;
        /// MarkFakeComponentsFailed walks this list.
        /// </summary>
        protected virtual IReadOnlyCollection<ServerComponent> FakeComponents
        {
            get
            {
                return new List<ServerComponent>
                {
                    this.CatalogType,
                    this.Archive,
                    this.Blueprint,
                    this.Reservation,
                    this.Entitlement
                }.Where(x => x != null).ToList();
            }
        }

        protected override string Prefix
        {
            get
            {
                return "Server";
            }
        }

        protected override string InstallerFileName
        {
            get { return CommandConstants.ServerSetupFileName; }
        }

        /// <summary>
        /// Everything this run upgrades: the six file-based components plus the five registry
        /// entries, each kept only if present and accepted by the specification. GetFeatures
        /// derives installer features from this list.
        /// </summary>
        protected override IReadOnlyCollection<InstallBasicServerSettings> Components
        {
            get
            {
                return new List<InstallBasicServerSettings>
                {
                    this.DataRepository,
                    this.WebRepository,
                    this.AdminWeb,
                    this.ManagerService,
                    this.MssqlServer,
                    this.Wapi,
                    this.CatalogType,
                    this.Archive,
                    this.Blueprint,
                    this.Reservation,
                    this.Entitlement
                }.Where(x => x != null).ToList();
            }
        }

        protected override ProgressManager ProgressManager
        {
            get
            {
                return this.progressManager.Value;
            }
        }

        /// <summary>
        /// Must run before any component property is read. It creates all Lazy holders, none of
        /// which touches base.Components until its Value is first requested.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.fileHistories = new List<FileAction>();

            // Created on first ProgressManager access with this runtime type and ChangeProgress.
            this.progressManager = new Lazy<ProgressManager>(() => new ProgressManager(this.GetType(), this.ChangeProgress));

            // All filtered accessors share this one specification, so every accept or reject
            // decision is made against the same NewVersion.
            this.specification = new Lazy<ComponentSpecification<ComponentInfo>>(() =>
                new ComponentSpecification<ComponentInfo>(this.NewVersion));

            // base.Components calls the base implementation, not the Components override in this
            // class, which itself reads these Lazy values and would otherwise recurse.
            // FirstOrDefault yields null when no component of the type is installed.
            this.dataRepository = new Lazy<ManagementModelDataInstallSettings>(
                () => base.Components.OfType<ManagementModelDataInstallSettings>().FirstOrDefault());
            this.webRepository = new Lazy<ManagementModelWebServiceInstallSettings>(
                () => base.Components.OfType<ManagementModelWebServiceInstallSettings>().FirstOrDefault());
            this.adminWeb = new Lazy<AdminWebAppInstallSettings>(
                () => base.Components.OfType<AdminWebAppInstallSettings>().FirstOrDefault());
            this.managerService = new Lazy<ManagerServiceInstallSettings>(
                () => base.Components.OfType<ManagerServiceInstallSettings>().FirstOrDefault());
            this.mssqlServer = new Lazy<MssqlServerInstallSettings>(
                () => base.Components.OfType<MssqlServerInstallSettings>().FirstOrDefault());
            this.wapi = new Lazy<WapiInstallSettings>(
                () => base.Components.OfType<WapiInstallSettings>().FirstOrDefault());

            // The registry entries are built from the installed data repository version, so the
            // Get methods below decide per installed version which migrations exist.
            this.catalogTypeComponent = new Lazy<CatalogTypeComponent>(this.GetCatalogTypeComponent);
            this.archiveComponent = new Lazy<ArchiveComponent>(this.GetArchiveComponent);
            this.blueprintComponent = new Lazy<BlueprintComponent>(this.GetBlueprintComponent);
            this.reservationComponent = new Lazy<ReservationComponent>(this.GetReservationComponent);
            this.entitlementsComponent = new Lazy<EntitlementsComponent>(this.GetEntitlementsComponent);

            // Loaded once; later edits to configuration files do not change the cached connection
            // string or path.
            this.databaseParameters = new Lazy<DatabaseParameters>(this.LoadDatabaseParameters);
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first false: base checks first, then version
        /// consistency across components, then conditions left behind by an earlier attempt.
        /// </summary>
        [ProgressAttribute("Validate server upgrade", 1)]
        protected override bool Validate()
        {
            return this.InvokeWithProgress(() =>
                base.Validate() &&
                this.IsComponentVersionConsistent() &&
                this.IsValidComponentState(), Progress);
        }

        /// <summary>
        /// Steps run in this fixed order and each checks its own component. Backups are taken
        /// before UpgradeVcacServerInstall runs the installer and are read back by the Update steps
        /// after it. The database is upgraded before configuration files receive its connection
        /// string, and the manager service restarts after its configuration is rewritten. The Wapi,
        /// Cafe and MSBuild migrations follow, and SetupUpgradeFlag runs last.
        /// </summary>
        protected override bool Upgrade()
        {
            this.UpgradeAdminWebsite();
            this.UpgradeBackupRepositoryConfigurationFile();
            this.UpgradeBackupManagerServiceConfigurationFile();
            this.UpgradeVcacServerInstall();
            this.UpgradeComponentsDataInRegistry();

            this.UpgradeDatabase();

            this.UpdateWebRepository();
            this.UpdateManagerServiceConfig();
            this.UpdateAdminSiteConfiguration();

            this.UpgradeModelManagerData();

            // A restart failure is only remembered here; the remaining steps still run before it
            // becomes an exception below.
            var restartManagerService = this.RestartManagerService();

            this.UpgradeWapi();
            this.UpgradeCatalogTypes();
            this.UpgradeArchiveDays();
            this.UpdateBlueprints();

            this.UpgradeReservations();
            this.UpgradeApprovalsEntitlements();
            this.SetupUpgradeFlag();

            // Raised only after SetupUpgradeFlag, so the migrations and the flag reset are not
            // skipped; the error code is MachineNeedsRestart.
            if (restartManagerService)
            {
                throw new UpgradeFailedException(
                    CommonStrings.MachineRestartRequiredPostUpgrade,
                    UpgradeErrorCode.MachineNeedsRestart);
            }

            return true;
        }

        /// <summary>
        /// An incomplete run replays fileHistories to undo rollback-enabled file changes, while a
        /// completed run sets the condition of every installed component to None, clearing the
        /// marks set during the run.
        /// </summary>
        protected override bool OnPostUpgrade()
        {
            base.OnPostUpgrade();

            if (!this.IsCompleted)
            {
                this.RevertBackupFiles();
            }

            if (this.IsCompleted)
            {
                // The predicate only guards against nulls, which InstalledComponents has already
                // removed.
                this.InstalledComponents.ChangeConditions(ComponentCondition.None, c => c != null);
            }

            return true;
        }

        /// <summary>
        /// Moves the website configuration to its backup name without rollback, so it stays for
        /// UpdateAdminSiteConfiguration. It then moves each matching library file out of the bin
        /// directory with rollback enabled, so a failed run puts those files back. A missing
        /// configuration file reaches AbortUpgrade through RenameFile.
        /// </summary>
        [ProgressAttribute("Upgrade website", 1)]
        protected virtual void UpgradeAdminWebsite()
        {
            if (this.AdminWeb != null)
            {
                this.NotifyUser(CommonStrings.UpgradeServerBackingUpWebsite);
                this.TrySetCondition(this.AdminWeb, ComponentCondition.Installing);
                this.RenameFile(
                    this.AdminWeb.ConfigurationFile,
                    this.GetBackupFileName(this.AdminWeb.ConfigurationFile),
                    true, false);

                // Each file matching the pattern in BinDirectory is moved to its own backup name;
                // with no matches the loop does nothing.
                foreach (var devExpressFile in Directory.GetFiles(this.AdminWeb.BinDirectory, "DevExpress*"))
                {
                    this.RenameFile(
                        devExpressFile,
                        this.GetBackupFileName(devExpressFile),
                        true, true);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Copies, not moves, the repository configuration to a backup name that includes the
        /// installed version. Rollback is off, so the copy remains after a failed run;
        /// UpdateWebRepository later rebuilds the same name to read the encryption key from it.
        /// </summary>
        [ProgressAttribute("Backup Repository configuration", 1)]
        protected virtual void UpgradeBackupRepositoryConfigurationFile()
        {
            if (this.WebRepository != null)
            {
                this.TrySetCondition(this.WebRepository, ComponentCondition.Installing);
                this.CopyFile(
                            this.WebRepository.ConfigurationFile,
                            this.GetBackupFileName(this.WebRepository.ConfigurationFile, this.WebRepository.Version),
                            true, false);
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Same pattern as the repository backup, for the manager service configuration;
        /// UpdateManagerServiceConfig passes this copy to UpgradeManagerServiceConfigFileToLatest.
        /// </summary>
        [ProgressAttribute("Backup Manager Service configuration", 1)]
        protected virtual void UpgradeBackupManagerServiceConfigurationFile()
        {
            if (this.ManagerService != null)
            {
                this.TrySetCondition(this.ManagerService, ComponentCondition.Installing);
                this.CopyFile(
                            this.ManagerService.ConfigurationFile,
                            this.GetBackupFileName(this.ManagerService.ConfigurationFile, this.ManagerService.Version),
                            true, false);
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Runs the installer only when at least one of the five file-based components is accepted;
        /// Wapi and the registry entries are handled by later steps.
        /// </summary>
        [ProgressAttribute("Upgrade server component files", 1)]
        protected virtual void UpgradeVcacServerInstall()
        {
            if (this.MssqlServer != null || this.AdminWeb != null ||
                this.WebRepository != null || this.DataRepository != null ||
                this.ManagerService != null)
            {
                // The installation path comes from the first component that reports a root path,
                // in this order. The Installed accessors let a component that is not being
                // upgraded still supply it, and an empty string is the fallback. ManagerService is
                // queried with false, the others with true.
                this.Parameters.InstallationPath =
                    this.AdminWebInstalled.GetRootPath(true) ??
                    this.ManagerServiceInstalled.GetRootPath(false) ??
                    this.DataRepositoryInstalled.GetRootPath(true) ??
                    this.WebRepositoryInstalled.GetRootPath(true) ??
                    this.MssqlServerInstalled.GetRootPath(true) ??
                    string.Empty;

                // Features are passed as one comma-separated list, e.g. website plus repository
                // web service gives three features because the repository also adds the database
                // feature.
                var features = this.GetFeatures();

                this.NotifyUser(CommonStrings.UpgradeServerRunningInstallshield);

                if (!InstallationHelper.RunServerInstaller(
                    this.Parameters,
                    string.Join(",", features),
                    this.NotifyUserEvent,
                    this.NotifyDebuggerEvent,
                    this.NotifyInstallationFailedEvent))
                {
                    // Progress is reported as failed before the abort, so the step shows its
                    // outcome.
                    this.ReportProgress(this.Progress, false);
                    this.AbortUpgrade(CommonStrings.ErrorUpgradingServerComponents, false);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Points the registry install directories of all five file-based components at one common
        /// root, and records the config tool location when its executable is present.
        /// </summary>
        [ProgressAttribute("Upgrade server components data in registry", 1)]
        protected virtual void UpgradeComponentsDataInRegistry()
        {
            if (this.AdminWeb != null || this.MssqlServer != null || this.ManagerService != null)
            {
                this.TrySetCondition(this.MssqlServer, ComponentCondition.Installing);

                // Root candidate: the website install directory, else the database server install
                // directory.
                var root =
                    this.AdminWeb.GetInstallDirectory() ??
                    this.MssqlServer.GetInstallDirectory();

                // When a candidate was found, its parent becomes the root, e.g. a website in
                // C:\App\Server\Website gives C:\App\Server; otherwise the manager service install
                // directory is used as it is.
                root = root == null ?
                    this.ManagerService.GetInstallDirectory() :
                    Path.GetDirectoryName(root);

                if (!string.IsNullOrEmpty(root))
                {
                    // All five components receive the same root; ManagerService takes an extra
                    // true argument.
                    this.AdminWeb.ChangeInstallDirectory(root);
                    this.DataRepository.ChangeInstallDirectory(root);
                    this.WebRepository.ChangeInstallDirectory(root);
                    this.ManagerService.ChangeInstallDirectory(root, true);
                    this.MssqlServer.ChangeInstallDirectory(root);
                }

                // The registry value is written only if the config tool executable exists under
                // root\ConfigTool, so a server without the tool gets no path.
                var configToolPath = Path.Combine(root, "ConfigTool");
                if (File.Exists(Path.Combine(configToolPath, "vCAC-Config.exe")))
                {
                    CommonUtility.SetLocalRegistryValue(
                        ServerRegistryKey,
                        "ConfigToolInstallRootPath",
                        RegistryValueKind.String,
                        configToolPath);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Upgrades the database through ServerUpgradeHelper using the shared database parameters.
        /// The data repository is marked Installing, while the database server component is marked
        /// Installed on success or Failed on any exception, whose message goes into the abort text.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        [ProgressAttribute("Upgrade database", 1)]
        protected virtual void UpgradeDatabase()
        {
            if (this.DataRepository != null || this.MssqlServer != null)
            {
                this.TrySetCondition(this.DataRepository, ComponentCondition.Installing);
                try
                {
                    // Usually the first read of databaseParameters, which loads the connection
                    // string and path from the first component configuration that has one.
                    ServerUpgradeHelper.UpgradeDatabase(
                        this.databaseParameters.Value.InstallationPath,
                        this.databaseParameters.Value.ConnectionString,
                        this.NotifyUserEvent,
                        this.NotifyDebuggerEvent,
                        this.NotifyInstallErrorEvent);

                    // Only the database server component is marked Installed here; the data
                    // repository is marked Installed later, by UpgradeModelManagerData.
                    this.SetCondition(this.MssqlServer, ComponentCondition.Installed);
                }
                catch (Exception exception)
                {
                    this.ReportProgress(this.Progress, false);
                    this.TrySetCondition(this.MssqlServer, ComponentCondition.Failed);
                    this.AbortUpgrade(CommonStrings.DBUpgradeFailed.FormatString(exception.Message), exception, false);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Updates the repository web application after the installer: authentication, its
        /// configuration file, the repository connection string, and then the encryption key,
        /// copied from the versioned backup only if the new file lacks one. IIS is reset and the
        /// repository is marked Installed.
        /// </summary>
        [ProgressAttribute("Update Repository configuration", 1)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        protected virtual void UpdateWebRepository()
        {
            if (this.WebRepository != null)
            {
                try
                {
                    // Rebuilt from the same file and Version as in
                    // UpgradeBackupRepositoryConfigurationFile, so it names the copy taken before
                    // the installer ran.
                    var backupConfigFileName = this.GetBackupFileName(this.WebRepository.ConfigurationFile, this.WebRepository.Version);

                    ServerUpgradeHelper.UpdateApplicationAuthentication(
                            this.WebRepository.WebsiteName,
                            this.WebRepository.InstallDirectory,
                            true);

                    ServerUpgradeHelper.UpdateModelManagerWebConfigFile(this.WebRepository.ConfigurationFile);

                    ServerUpgradeHelper.UpdateRepositoryConnectionString(
                        this.WebRepository.ConfigurationFile,
                        this.databaseParameters.Value.ConnectionString);

                    // Runs after the other edits, so the key check reads the finished file, while
                    // the backup holds the key from before the installer.
                    ConfigFileUpgrader.UpdateModelManagerWebConfigFileEncryptionKeyIfMissing(
                        backupConfigFileName,
                        this.WebRepository.ConfigurationFile);
                }
                catch (Exception exception)
                {
                    this.ReportProgress(this.Progress, false);
                    this.TrySetCondition(this.WebRepository, ComponentCondition.Failed);
                    this.AbortUpgrade(CommonStrings.ErrorUpdatingModelManagerWebConfig.FormatString(exception.Message), exception, false);
                }

                InternetInformationServiceHelper.IisReset(RestartOption.Restart, this.NotifyUserEvent);
                this.SetCondition(this.WebRepository, ComponentCondition.Installed);
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Brings the manager service configuration up to date from its pre-install backup, then
        /// applies the shared repository connection string and marks the service Installed. Any
        /// exception marks it Failed and aborts with the exception message.
        /// </summary>
        [ProgressAttribute("Update Manager Service configuration", 1)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        protected virtual void UpdateManagerServiceConfig()
        {
            if (this.ManagerService != null)
            {
                try
                {
                    // Same versioned backup name as in
                    // UpgradeBackupManagerServiceConfigurationFile. The current file is passed as
                    // both the second and third argument, so the result is written back over it.
                    var backupConfigFileName = this.GetBackupFileName(
                        this.ManagerService.ConfigurationFile,
                        this.ManagerService.Version);

                    // update the manager service config file with updated repository connection string
                    ConfigFileUpgrader.UpgradeManagerServiceConfigFileToLatest(
                      backupConfigFileName,
                      this.ManagerService.ConfigurationFile,
                      this.ManagerService.ConfigurationFile);

                    ServerUpgradeHelper.UpdateRepositoryConnectionString(
                        this.ManagerService.ConfigurationFile,
                        this.databaseParameters.Value.ConnectionString);

                    this.SetCondition(this.ManagerService, ComponentCondition.Installed);
                }
                catch (Exception exception)
                {
                    this.ReportProgress(this.Progress, false);
                    this.TrySetCondition(this.ManagerService, ComponentCondition.Failed);
                    this.AbortUpgrade(CommonStrings.ErrorUpdatingManagerServiceConfig.FormatString(exception.Message), exception, false);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Updates the website configuration from its renamed backup, then checks the virtual
        /// application and, when that check does not report success, renames it. A configuration
        /// error calls AbortUpgrade without first reporting failed progress; a rename error reports
        /// failed progress too.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        [ProgressAttribute("Update Website configuration", 1)]
        protected virtual void UpdateAdminSiteConfiguration()
        {
            if (this.AdminWeb != null)
            {
                this.NotifyUser(CommonStrings.UpgradeServerModifyingWebsiteConfig);
                try
                {
                    // The unversioned backup name matches the one UpgradeAdminWebsite moved the
                    // old file to.
                    ServerUpgradeHelper.UpdateAdminSiteConfigFilePostUpgrade(
                        this.AdminWeb.ConfigurationFile,
                        this.GetBackupFileName(this.AdminWeb.ConfigurationFile));
                }
                catch (Exception exception)
                {
                    this.TrySetCondition(this.AdminWeb, ComponentCondition.Failed);
                    this.AbortUpgrade(CommonStrings.ErrorUpdatingWebsiteConfig.FormatString(exception.Message), exception, false);
                }

                this.NotifyUser(CommonStrings.ApplicationSucceededUpdatedConfigurationFileTemplate.FormatString(this.AdminWeb.ConfigurationFile));

                // The two names differ only in letter case.
                var oldApplicationName = "vCAC";
                var newApplicationName = "vcac";
                if (!InternetInformationServiceValidationHelper.VerifyVirtualApplicationExistence(
                    this.AdminWeb.WebsiteName,
                    oldApplicationName).IsSuccessful)
                {
                    try
                    {
                        InternetInformationServiceHelper.RenameVirtualApplication(
                        oldApplicationName,
                        newApplicationName,
                        this.AdminWeb.WebsiteName);
                    }
                    catch (Exception exception)
                    {
                        this.ReportProgress(this.Progress, false);
                        this.TrySetCondition(this.AdminWeb, ComponentCondition.Failed);
                        this.AbortUpgrade(CommonStrings.ErrorUpdatingWebsiteConfig.FormatString(exception.Message), exception, false);
                    }
                }

                this.SetCondition(this.AdminWeb, ComponentCondition.Installed);
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Upgrades the model manager data and its solution user certificate. Crossing to major
        /// version 7 migrates the certificate before the data upgrade, while any other upgrade
        /// updates it after the data upgrade, so exactly one certificate call runs.
        /// </summary>
        [ProgressAttribute("Upgrade Model Manager Data", 1)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        protected virtual void UpgradeModelManagerData()
        {
            if (this.DataRepository != null)
            {
                // e.g. installed 6.2 to new 7.0 gives true; 7.0 to 7.1, or 6.1 to 6.2, gives
                // false.
                var isMajorUpgrade = this.DataRepository.Version.Major < 7 && this.NewVersion.Major >= 7;

                try
                {
                    if (isMajorUpgrade)
                    {
                        ServerUpgradeHelper.MigrateSolutionUserCertificate(
                            this.DataRepository,
                            this.Parameters,
                            this.databaseParameters.Value.ConnectionString,
                            this.NotifyInstallErrorEvent,
                            this.NotifyDebuggerEvent);
                    }

                    ServerUpgradeHelper.UpgradeModelManagerData(
                        this.DataRepository,
                        this.databaseParameters.Value.ConnectionString,
                        true,
                        this.NotifyInstallErrorEvent,
                        this.NotifyDebuggerEvent,
                        this.NotifyUserEvent);

                    if (!isMajorUpgrade)
                    {
                        ServerUpgradeHelper.UpdateSolutionUserCertificate(
                            this.DataRepository,
                            this.NotifyUserEvent,
                            this.NotifyInstallErrorEvent);
                    }

                    this.SetCondition(this.DataRepository, ComponentCondition.Installed);
                }
                catch (Exception exception)
                {
                    this.ReportProgress(this.Progress, false);
                    this.TrySetCondition(this.DataRepository, ComponentCondition.Failed);
                    this.AbortUpgrade(CommonStrings.UpgradeModelManagerDataFailed.FormatString(exception.Message), exception, false);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Restarts the manager service if it is running or set to start automatically, and returns
        /// true only when that restart threw. The failure goes to the user with the message and to
        /// the debugger with the full exception; Upgrade turns a true result into a
        /// restart-required error after its last step.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#", Justification = "To be backward compatible")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        protected virtual bool RestartManagerService()
        {
            var hasError = false;
            if (this.ManagerService != null)
            {
                // Anything other than Automatic counts as manual here, including Disabled.
                var isStartupManual = ServiceHelper.GetWindowsServiceStartupType(ManagerServiceName) !=
                                      System.ServiceProcess.ServiceStartMode.Automatic;
                var isRunning = ServiceHelper.IsWindowsServiceRunning(CommonStrings.ManagerServiceWindowsServiceName);

                // Cases: running means restart; stopped with Automatic startup means restart;
                // stopped with any other startup type is left alone.
                if (isRunning || !isStartupManual)
                {
                    try
                    {
                        this.RestartService(CommonStrings.ManagerServiceWindowsServiceName);
                    }
                    catch (Exception exception)
                    {
                        this.NotifyUserEvent(CommonStrings.FailedToRestartManagerService.FormatString(exception.Message));
                        this.NotifyDebuggerEvent(CommonStrings.FailedToRestartManagerService.FormatString(exception.ToString())); // Log with exeception stack
                        hasError = true;
                    }
                }

                // Failover mode is applied after the restart attempt and receives whether the
                // service was running before it.
                if (this.Parameters.ManagerServiceFailoverModeEnabled)
                {
                    var notificationMessage = new System.Text.StringBuilder();
                    CommonUtility.EnableManagerServiceFailoverMode(isRunning, false, notificationMessage);

                    this.NotifyUserEvent(notificationMessage.ToString());
                }
            }

            // False when the restart succeeded, was skipped, or there is no accepted manager
            // service.
            return hasError;
        }

        /// <summary>
        /// Backs up both Wapi configuration files to versioned names, runs the Wapi upgrade, marks
        /// it Installed and disables maintenance mode. These copies use the base overload with
        /// NotifyUser as the error handler, so a failed copy is only reported and is not recorded
        /// in fileHistories.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        [ProgressAttribute("Upgrade Wapi", 1)]
        protected virtual void UpgradeWapi()
        {
            if (this.Wapi != null)
            {
                this.TrySetCondition(this.Wapi, ComponentCondition.Installing);

                try
                {
                    this.CopyFile(
                        this.Wapi.ConfigurationFile,
                        this.GetBackupFileName(this.Wapi.ConfigurationFile, this.Wapi.Version),
                        true,
                        this.NotifyUser);

                    this.CopyFile(
                        this.Wapi.ConfigToolConfigurationFile,
                        this.GetBackupFileName(this.Wapi.ConfigToolConfigurationFile, this.Wapi.Version),
                        true,
                        this.NotifyUser);

                    this.Wapi.Upgrade(this.Parameters, this.NotifyUserEvent, this.NotifyDebuggerEvent, this.NotifyInstallationFailedEvent);
                    this.SetCondition(this.Wapi, ComponentCondition.Installed);

                    // Reached only after a successful Wapi upgrade; on an exception the catch runs
                    // instead and maintenance mode is left as it was.
                    CommonUtility.ToggleRaldavikMaintenanceMode(MaintenanceModeState.Disabled);
                }
                catch (Exception exception)
                {
                    this.ReportProgress(this.Progress, false);
                    this.TrySetCondition(this.Wapi, ComponentCondition.Failed);
                    this.AbortUpgrade(CommonStrings.UpgradeWapiFailed.FormatString(exception.Message), exception, true);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Registers catalog types after a Wapi health check. A health check failure, a reported
        /// registration failure or any exception marks every unfinished registry entry Failed
        /// before aborting. Success stamps NewVersion on the entry so the migration is recorded as
        /// done for this release.
        /// </summary>
        [ProgressAttribute("Upgrade Catalog types", 1)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions need to be handled.")]
        protected virtual void UpgradeCatalogTypes()
        {
            if (this.CatalogType != null)
            {
                this.TrySetCondition(this.CatalogType, ComponentCondition.Installing);

                var managerServiceAddress = null as string;
                var managerServiceCertificate = null as X509Certificate2;

                try
                {
                    // The health check targets this machine's full host name.
                    managerServiceAddress = InstallationHelper.FullHostName;

                    try
                    {
                        // Certificate bound to the repository site on its port; the port number is
                        // formatted culture-independently.
                        managerServiceCertificate = InternetInformationServiceHelper.GetCertificateFromIisBinding(
                            this.WebRepositoryInstalled.WebsiteName,
                            this.WebRepositoryInstalled.Port.ToString(CultureInfo.InvariantCulture));
                    }
                    catch (Exception)
                    {
                        // A missing or unreadable binding is not fatal: the health check then runs
                        // without a certificate.
                        managerServiceCertificate = null;
                    }

                    WebInstaller.PerformWapiHealthCheck(
                        managerServiceAddress,
                        this.NotifyUserEvent,
                        this.NotifyDebuggerEvent,
                        managerServiceCertificate);
                }
                catch (Exception wapiHealthCheckException)
                {
                    this.ReportProgress(this.Progress, false);
                    this.MarkFakeComponentsFailed();
                    this.AbortUpgrade(CommonStrings.UpgradeCatalogTypesCancelledWapiCheckFailed.FormatString(wapiHealthCheckException));
                }

                var workingDir = null as string;
                CafeRegistrationStatus result;
                try
                {
                    // Working directory: the parent of the root install path derived from the data
                    // repository install directory.
                    workingDir = Path.GetDirectoryName(Utility.GetRootInstallPath(this.DataRepositoryInstalled.InstallDirectory));
                    // .Result blocks until registration finishes; an exception from the task
                    // arrives wrapped in AggregateException and lands in the catch below.
                    result = InstallationHelper.RegisterCatalogTypes(workingDir).Result;

                    if (result.ExecuteWithSuccess)
                    {
                        this.NotifyUser(result.ExecuteStatusInfo);
                    }
                    else
                    {
                        // Report fault and mark fake components failed.
                        this.ReportProgress(this.Progress, false);
                        this.MarkFakeComponentsFailed();
                        this.NotifyUser(result.ExecuteStatusInfo);

                        // Create a verbose message presented to the user as an error that upgrade has failed.
                        this.AbortUpgrade(CommonStrings.UpgradeCatalogTypesFailed.FormatString(CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage));
                    }

                    // The version stamp lets RegistryVersion report NewVersion for this entry on
                    // later runs.
                    this.CatalogType.ChangeVersion(this.NewVersion);
                    this.SetCondition(this.CatalogType, ComponentCondition.Installed);
                }
                catch (Exception exception)
                {
                    this.ReportProgress(this.Progress, false);
                    this.MarkFakeComponentsFailed();
                    this.AbortUpgrade(CommonStrings.UpgradeCatalogTypesFailedDetails.FormatString(CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage, exception.Message), exception, true);
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Runs the Cafe command UpgradeArchiveDayTo62 -v from Server\Model Manager Data\Cafe under
        /// the working directory. There is no try block, so an exception leaves the step without
        /// marking entries Failed; a reported failure marks them Failed and aborts.
        /// </summary>
        [ProgressAttribute("Upgrade archive days", 1)]
        protected virtual void UpgradeArchiveDays()
        {
            if (this.Archive != null)
            {
                this.TrySetCondition(this.Archive, ComponentCondition.Installing);

                // e.g. if the root install path is C:\App\Server, workingDir is C:\App and the
                // command runs in C:\App\Server\Model Manager Data\Cafe.
                var workingDir = Path.GetDirectoryName(Utility.GetRootInstallPath(this.DataRepositoryInstalled.InstallDirectory));
                var result = InstallationHelper.CafeRegistrationAsync(Path.Combine(workingDir, @"Server\Model Manager Data\Cafe"), "UpgradeArchiveDayTo62 -v").Result;

                // Success output goes to the debugger only, while failure output is shown to the
                // user before aborting.
                if (result.ExecuteWithSuccess)
                {
                    this.NotifyDebugger(result.ExecuteStatusInfo);
                    this.Archive.ChangeVersion(this.NewVersion);
                    this.SetCondition(this.Archive, ComponentCondition.Installed);
                }
                else
                {
                    this.ReportProgress(this.Progress, false);
                    this.MarkFakeComponentsFailed();
                    this.NotifyUser(result.ExecuteStatusInfo);
                    this.AbortUpgrade(CommonStrings.UpgradeArchiveDaysFailed.FormatString(CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage));
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Runs the UpgradeBlueprints MSBuild target of DeployRepository.xml against the repository
        /// database, resets IIS and stamps NewVersion. The entry exists only for data repositories
        /// below major 7. Any exception marks unfinished entries Failed and is rethrown.
        /// </summary>
        [ProgressAttribute("Upgrade Bluprints", 1)]
        protected virtual void UpdateBlueprints()
        {
            if (this.Blueprint != null)
            {
                try
                {
                    this.TrySetCondition(this.Blueprint, ComponentCondition.Installing);

                    // Unlike the Cafe steps, the working directory here is the parent of the data
                    // repository install directory itself, and DeployRepository.xml is looked up
                    // there.
                    var workingDir = Path.GetDirectoryName(this.DataRepositoryInstalled.InstallDirectory);

                    // Server, database and credentials come from the shared connection string;
                    // GetDatabaseConnectionParameters receives the user, password, integrated
                    // security and encryption settings together with the -su/-sp template.
                    var connectionString = new SqlConnectionStringBuilder(this.databaseParameters.Value.ConnectionString);
                    var dbConnectParam = ServerUpgradeHelper.GetDatabaseConnectionParameters(
                        connectionString.UserID,
                        connectionString.Password,
                        connectionString.IntegratedSecurity,
                        connectionString.Encrypt,
                        "-su {0} -sp {1}");

                    this.NotifyUser(CommonStrings.UpgradeModelManagerDataBlueprintsUpgrade);

                    // Produces a command line like "<dir>\DeployRepository.xml"
                    // /t:UpgradeBlueprints
                    // /p:RepoUtilDir="<dir>";DBServer="<server>";DBName="<db>";DBConnectParam="...";InstallType="Upgrade",
                    // with each value quoted so paths with spaces stay whole.
                    var arguments = String.Format(
                        CultureInfo.InvariantCulture,
                        "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";DBServer=\"{3}\";DBName=\"{4}\";DBConnectParam=\"{5}\";InstallType=\"{6}\"",
                        Path.Combine(workingDir, "DeployRepository.xml"),
                        "UpgradeBlueprints",
                        workingDir,
                        connectionString.DataSource,
                        connectionString.InitialCatalog,
                        dbConnectParam,
                        InstallationType.Upgrade.ToString());

                    UpgradeHelper.RunMSBuild(arguments, true, this.NotifyDebuggerEvent, this.NotifyInstallError);
                    // IIS is reset after the MSBuild target and before the version stamp, so an
                    // exception from either leaves the entry unstamped.
                    InternetInformationServiceHelper.IisReset(RestartOption.Restart, this.NotifyUserEvent);

                    this.Blueprint.ChangeVersion(this.NewVersion);
                    this.SetCondition(this.Blueprint, ComponentCondition.Installed);
                }
                catch
                {
                    this.ReportProgress(this.Progress, false);
                    this.MarkFakeComponentsFailed();
                    // throw; keeps the original stack trace, and the step ends without its normal
                    // progress report.
                    throw;
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Synchronizes reservations through UpgradeHelper for data repositories below major 7,
        /// then stamps NewVersion; any exception marks unfinished entries Failed and is rethrown.
        /// </summary>
        [ProgressAttribute("Upgrade Reservations", 1)]
        protected virtual void UpgradeReservations()
        {
            if (this.Reservation != null)
            {
                this.TrySetCondition(this.Reservation, ComponentCondition.Installing);

                try
                {
                    // Uses the same root-install-path parent as the Cafe steps, unlike
                    // UpdateBlueprints.
                    var workingDir = Path.GetDirectoryName(Utility.GetRootInstallPath(this.DataRepositoryInstalled.InstallDirectory));

                    UpgradeHelper.SynchronizeReservations(workingDir, this.NotifyDebuggerEvent, this.NotifyInstallError);

                    this.Reservation.ChangeVersion(this.NewVersion);
                    this.SetCondition(this.Reservation, ComponentCondition.Installed);
                }
                catch
                {
                    this.ReportProgress(this.Progress, false);
                    this.MarkFakeComponentsFailed();
                    throw;
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Same MSBuild pattern as UpdateBlueprints, with target UpgradeApprovalsEntitlements. This
        /// entry exists only for data repositories at major 7 or above, so it never runs in the
        /// same upgrade as blueprints and reservations.
        /// </summary>
        [ProgressAttribute("Upgrade Approvals Entitlements", 1)]
        protected virtual void UpgradeApprovalsEntitlements()
        {
            if (this.Entitlement != null)
            {
                this.TrySetCondition(this.Entitlement, ComponentCondition.Installing);

                try
                {
                    // Parent of the install directory itself, matching UpdateBlueprints.
                    var workingDir = Path.GetDirectoryName(this.DataRepositoryInstalled.InstallDirectory);

                    var connectionString = new SqlConnectionStringBuilder(this.databaseParameters.Value.ConnectionString);
                    var dbConnectParam = ServerUpgradeHelper.GetDatabaseConnectionParameters(
                        connectionString.UserID,
                        connectionString.Password,
                        connectionString.IntegratedSecurity,
                        connectionString.Encrypt,
                        "-su {0} -sp {1}");

                    this.NotifyUser(CommonStrings.UpgradeModelManagerDataApprovalsEntitlementsUpgrade);

                    var arguments = String.Format(
                        CultureInfo.InvariantCulture,
                        "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";DBServer=\"{3}\";DBName=\"{4}\";DBConnectParam=\"{5}\";InstallType=\"{6}\"",
                        Path.Combine(workingDir, "DeployRepository.xml"),
                        "UpgradeApprovalsEntitlements",
                        workingDir,
                        connectionString.DataSource,
                        connectionString.InitialCatalog,
                        dbConnectParam,
                        InstallationType.Upgrade.ToString());

                    UpgradeHelper.RunMSBuild(arguments, true, this.NotifyDebuggerEvent, this.NotifyInstallError);
                    InternetInformationServiceHelper.IisReset(RestartOption.Restart, this.NotifyUserEvent);

                    this.Entitlement.ChangeVersion(this.NewVersion);
                    this.SetCondition(this.Entitlement, ComponentCondition.Installed);
                }
                catch
                {
                    this.ReportProgress(this.Progress, false);
                    this.MarkFakeComponentsFailed();
                    throw;
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Turns the upgrade flag off through the Cafe command TurnUpgradeFlagOff -v whenever a
        /// data repository is installed, even if the specification did not accept it for upgrading;
        /// output goes only to the debugger in both outcomes.
        /// </summary>
        [ProgressAttribute("Setup Upgrade Flag", 1)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flag", Justification = "Upgrade Flag already exists.")]
        protected virtual void SetupUpgradeFlag()
        {
            if (this.DataRepositoryInstalled != null)
            {
                var workingDir = Path.GetDirectoryName(Utility.GetRootInstallPath(this.DataRepositoryInstalled.InstallDirectory));
                var result = InstallationHelper.CafeRegistrationAsync(Path.Combine(workingDir, @"Server\Model Manager Data\Cafe"), "TurnUpgradeFlagOff -v").Result;

                if (result.ExecuteWithSuccess)
                {
                    // This is a success scenario and some output may have been recorded.
                    this.NotifyDebugger(result.ExecuteStatusInfo);
                }
                else
                {
                    this.NotifyDebugger(result.ExecuteStatusInfo);
                    this.NotifyDebugger(CommonStrings.TurnUpgradeFlagOffFailed.FormatString(CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage));

                    // Do not take the error user facing here, as we previously allowed upgrade to succeed.
                }
            }

            this.ReportProgress(this.Progress);
        }

        /// <summary>
        /// Walks the log in the order recorded, not reversed. Copies with rollback lose their
        /// target file, and moves with rollback are renamed back with overwrite on. Errors only
        /// reach NotifyUser, so one failed revert does not stop the rest.
        /// </summary>
        protected virtual void RevertBackupFiles()
        {
            foreach (var fileHistory in this.fileHistories)
            {
                // An entry matches at most one branch; entries with IsReverseEnabled false are
                // skipped.
                if (fileHistory.Operation == FileActionOperation.Copy && fileHistory.IsReverseEnabled)
                {
                    this.DeleteFile(fileHistory.Target, this.NotifyUser);
                }

                if (fileHistory.Operation == FileActionOperation.Move && fileHistory.IsReverseEnabled)
                {
                    this.RenameFile(fileHistory.Target, fileHistory.Source, true, this.NotifyUser);
                }
            }
        }

        /// <summary>
        /// Reports each installed component's version and compares versions with their last part
        /// removed, so builds of one release match, while 6.2.0.x against 6.2.1.x aborts with every
        /// type and its full version listed. Entries are keyed by component type, so a second
        /// component of the same type replaces the first.
        /// </summary>
        protected virtual bool IsComponentVersionConsistent()
        {
            var componentVersions = new Dictionary<string, string>();
            var actualVersions = new Dictionary<string, string>();

            foreach (var component in this.InstalledComponents)
            {
                var type = component.ComponentType.ToString();
                var version = component.Version.ToString();

                componentVersions[type] = version;
                this.NotifyUser(CommonStrings.ComponentDetected.FormatString(type, version));
                // e.g. "7.0.0.1234" becomes "7.0.0" by cutting at the last dot.
                actualVersions[type] = version.Substring(0, version.LastIndexOf(".", StringComparison.Ordinal));
            }

            // All the components should be in the same version, immediately terminate the upgrade if not.
            if (actualVersions.Values.Distinct().Count() > 1)
            {
                var message = string.Join(
                    ", ",
                    actualVersions.Select(item => "{0}-{1}".FormatString(item.Key, componentVersions[item.Key])));
                this.AbortUpgrade(CommonStrings.InconsistentComponentVersionsWarning.FormatString(message), false);
            }

            // All good.
            return true;
        }

        /// <summary>
        /// Stops an upgrade over an attempt left behind: a component already at NewVersion whose
        /// condition is still Installing or Failed aborts. Only components accepted by the
        /// specification are checked, and the registry entries are not checked. For the other
        /// components the message gains the revert-primary-node text when a data repository is
        /// installed here.
        /// </summary>
        protected virtual bool IsValidComponentState()
        {
            if (this.DataRepository != null && this.DataRepository.Version == this.NewVersion)
            {
                if (this.DataRepository.Condition == ComponentCondition.Installing ||
                    this.DataRepository.Condition == ComponentCondition.Failed)
                {
                    this.AbortUpgrade(CommonStrings.ManagerDataPreviousUpgradeFailed.FormatString(this.NewVersion), false);
                    return false;
                }
            }

            // The list can hold nulls for absent or rejected components; the loop skips them.
            var otherComponents = new List<InstallBasicServerSettings>
            {
                this.MssqlServer,
                this.AdminWeb,
                this.WebRepository,
                this.ManagerService,
                this.Wapi
            };

            foreach (var component in otherComponents)
            {
                if (component != null && component.Version == this.NewVersion)
                {
                    if (component.Condition == ComponentCondition.Installing ||
                        component.Condition == ComponentCondition.Failed)
                    {
                        var suffix = this.DataRepositoryInstalled != null ? CommonStrings.RevertPrimaryNodeMessage : string.Empty;
                        this.AbortUpgrade(CommonStrings.PreviousUpgradeFailed.FormatString(this.NewVersion, suffix), false);
                        return false;
                    }
                }
            }

            // All good.
            return true;
        }

        /// <summary>
        /// Registry entries that are not yet Installed get NewVersion and Failed together, so their
        /// stored version and condition describe the same release.
        /// </summary>
        protected virtual void MarkFakeComponentsFailed()
        {
            foreach (var component in this.FakeComponents)
            {
                // If fake component is installed already, keep it. This means the task which initialized the
                // fake component is already completed and to be treated as completed / successfull.
                if (component != null && component.Condition != ComponentCondition.Installed)
                {
                    component.ChangeVersion(this.NewVersion);
                    this.TrySetCondition(component, ComponentCondition.Failed);
                }
            }
        }


        /// <summary>
        /// Rollback-aware copy: failures only reach NotifyUser, and a Copy entry is logged only
        /// when the copy succeeded.
        /// </summary>
        protected virtual bool CopyFile(string sourceFile, string targetFile, bool overwrite, bool enableRollback)
        {
            var isUpgraded = this.CopyFile(sourceFile, targetFile, overwrite, this.NotifyUser);
            if (isUpgraded)
            {
                this.fileHistories.Add(new FileAction(sourceFile, targetFile, FileActionOperation.Copy, enableRollback));
            }

            return isUpgraded;
        }

        /// <summary>
        /// The plain three-argument copy routes errors to AbortUpgrade instead of NotifyUser.
        /// </summary>
        protected override bool CopyFile(string sourceFile, string targetFile, bool overwrite)
        {
            return base.CopyFile(sourceFile, targetFile, overwrite, this.AbortUpgrade);
        }

        /// <summary>
        /// Rollback-aware move: passing null selects AbortUpgrade as the error handler, and a Move
        /// entry is logged only when RenameFile returned true.
        /// </summary>
        protected virtual bool RenameFile(string sourceFile, string targetFile, bool overwrite, bool enableRollback)
        {
            var isRenamed = this.RenameFile(sourceFile, targetFile, overwrite, null);
            if (isRenamed)
            {
                this.fileHistories.Add(new FileAction(sourceFile, targetFile, FileActionOperation.Move, enableRollback));
            }

            return isRenamed;
        }

        /// <summary>
        /// Moves sourceFile to targetFile. With overwrite the old target is deleted first, since
        /// File.Move fails when the target exists. A missing source or any exception goes to
        /// errorHandler and returns false.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "pre-existing warning")]
        protected virtual bool RenameFile(string sourceFile, string targetFile, bool overwrite, Action<string> errorHandler)
        {
            // A null handler falls back to AbortUpgrade.
            errorHandler = errorHandler ?? this.AbortUpgrade;
            if (File.Exists(sourceFile))
            {
                try
                {
                    if (File.Exists(targetFile))
                    {
                        if (overwrite)
                        {
                            File.Delete(targetFile);
                        }
                        else
                        {
                            // With overwrite false, the source is left in place and true is still
                            // returned, after the user is told the target exists.
                            this.NotifyUser(CommonStrings.MovingFileTargetFileExists.FormatString(sourceFile, targetFile));
                            return true;
                        }
                    }

                    File.Move(sourceFile, targetFile);
                    this.NotifyUser(CommonStrings.RenameFileSuccess.FormatString(sourceFile, targetFile));
                    return true;
                }
                catch (Exception exception)
                {
                    errorHandler(CommonStrings.ErrorMovingFile.FormatString(sourceFile, exception.ToString()));
                }
            }
            else
            {
                // sourceFile may be null here; the message then shows an empty string.
                errorHandler(CommonStrings.ErrorMovingFileSourceDoesNotExists.FormatString(sourceFile ?? string.Empty));
            }

            return false;
        }

        /// <summary>
        /// Returns true only if the file existed and was removed; a missing file or a failed delete
        /// is passed to errorAction and returns false.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "pre-existing warning")]
        protected virtual bool DeleteFile(string fileName, Action<string> errorAction)
        {
            var isDeleted = false;

            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                    isDeleted = true;
                }
                catch (Exception exception)
                {
                    errorAction(CommonStrings.ErrorDeletingFile.FormatString(fileName, exception.Message));
                }
            }
            else
            {
                errorAction(CommonStrings.ErrorDeletingFileNotExists.FormatString(fileName));
            }

            return isDeleted;
        }

        /// <summary>
        /// Maps accepted components to installer feature names. The set drops duplicates, so
        /// repository web service plus database server still yield the database feature once;
        /// registry entries and Wapi add nothing.
        /// </summary>
        private ICollection<string> GetFeatures()
        {
            var features = new HashSet<string>();

            foreach (var component in this.Components)
            {
                if (component is AdminWebAppInstallSettings)
                {
                    features.Add(CommandConstants.CustomInstallFeatureOnlyWebsite);
                }

                if (component is ManagerServiceInstallSettings)
                {
                    features.Add(CommandConstants.CustomInstallFeatureManagerService);
                }

                if (component is ManagementModelDataInstallSettings)
                {
                    features.Add(CommandConstants.CustomInstallFeatureOnlyModelManagerData);
                }

                if (component is ManagementModelWebServiceInstallSettings)
                {
                    features.Add(CommandConstants.CustomInstallFeatureOnlyModelManagerWeb);
                    // The repository web service also pulls in the database feature.
                    features.Add(CommandConstants.CustomInstallFeatureDatabase);
                }

                if (component is MssqlServerInstallSettings)
                {
                    features.Add(CommandConstants.CustomInstallFeatureDatabase);
                }
            }

            return features;
        }

        /// <summary>
        /// The null-coalescing chain stops at the first configuration with a connection string:
        /// repository web service, then manager service, then database server. Each evaluated call
        /// overwrites databaseInstallationPath, so the path belongs to the same component as the
        /// returned string; if all return null, both come from the last call.
        /// </summary>
        private DatabaseParameters LoadDatabaseParameters()
        {
            var databaseInstallationPath = null as string;
            var databaseConnectionString =
                this.WebRepositoryInstalled.GetDatabaseConnectionString(out databaseInstallationPath) ??
                this.ManagerServiceInstalled.GetDatabaseConnectionString(out databaseInstallationPath) ??
                this.MssqlServerInstalled.GetDatabaseConnectionString(out databaseInstallationPath);

            return new DatabaseParameters(databaseConnectionString, databaseInstallationPath);
        }

        /// <summary>
        /// Catalog types are migrated only where both the data repository and the repository web
        /// service are installed.
        /// </summary>
        private CatalogTypeComponent GetCatalogTypeComponent()
        {
            if (this.DataRepositoryInstalled == null ||
                this.WebRepositoryInstalled == null)
            {
                return null;
            }

            return CatalogTypeComponent.Initialize(this.DataRepositoryInstalled.Version);
        }

        /// <summary>
        /// Archive days apply to any installed data repository, whatever its version.
        /// </summary>
        private ArchiveComponent GetArchiveComponent()
        {
            if (this.DataRepositoryInstalled == null)
            {
                return null;
            }

            return ArchiveComponent.Initialize(this.DataRepositoryInstalled.Version);
        }

        /// <summary>
        /// Blueprint and reservation entries exist for installed versions below major 7, e.g. 6.2
        /// yields both, while 7.0 yields neither.
        /// </summary>
        private BlueprintComponent GetBlueprintComponent()
        {
            if (this.DataRepositoryInstalled == null || this.DataRepositoryInstalled.Version.Major >= 7)
            {
                return null;
            }

            return BlueprintComponent.Initialize(this.DataRepositoryInstalled.Version);
        }

        private ReservationComponent GetReservationComponent()
        {
            if (this.DataRepositoryInstalled == null || this.DataRepositoryInstalled.Version.Major >= 7)
            {
                return null;
            }

            return ReservationComponent.Initialize(this.DataRepositoryInstalled.Version);
        }

        /// <summary>
        /// The complement of the blueprint rule: only installed versions at major 7 or above get
        /// this entry, e.g. 7.0 yes, 6.2 no.
        /// </summary>
        private EntitlementsComponent GetEntitlementsComponent()
        {
            if (this.DataRepositoryInstalled == null || this.DataRepositoryInstalled.Version.Major < 7)
            {
                return null;
            }

            return EntitlementsComponent.Initialize(this.DataRepositoryInstalled.Version);
        }
    }
}
