/*
 * Upgrades the DEM worker and orchestrator components to NewVersion. Initialize narrows the base
 * component list with a specification built from NewVersion, and the narrowed list is built
 * lazily. When optional parameters are present, UpgradeComponents first backs up each component's
 * configuration file and uninstalls the component, then hands over to the base upgrade flow, where
 * UpgradeComponent does a fresh install using credentials from Parameters. Without optional
 * parameters, each component gets an in-place upgrade through its installer. Every install,
 * uninstall and upgrade step runs a command-line installer with a template and a value dictionary,
 * reports progress, and aborts the upgrade on failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Upgrade.Common
{
   public class DemUpgradeV2 : WorkerUpgrade<DemUpgradeParameters, DemInstallSettings>
   {
      #region Upgrade context

      /// <summary>
      /// Null until Initialize runs, so reading Components before Initialize throws a
      /// NullReferenceException.
      /// </summary>
      private Lazy<IReadOnlyCollection<DemInstallSettings>> components;

      public DemUpgradeV2
         (
            DemUpgradeParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent
         )
         : base
         (
            parameters,
            notifyUserEvent,
            notifyDebuggerEvent,
            notifyInstallErrorEvent,
            notifyInstallationFailedEvent
         )
      {
      }

      /// <summary>
      /// Also used in the abort message built in UninstallComponents when an uninstall fails.
      /// </summary>
      protected override string Prefix { get { return "Dem"; } }

      protected override string InstallerFileName
      {
         get { return CommandConstants.DemsSetupFileName; }
      }

      /// <summary>
      /// Hides the unfiltered base collection, so every loop over Components sees only the
      /// components the specification accepts.
      /// </summary>
      protected override IReadOnlyCollection<DemInstallSettings> Components
      {
         get { return components.Value; }
      }

      #endregion

      #region Initialization

      protected override void Initialize()
      {
         // Runs first so that the base state, including NewVersion, is in place before the
         // specification is built from it.
         base.Initialize();

         DemSpecification specification = new DemSpecification(NewVersion);

         // The filter runs on the first read of Components, not here. ToList then keeps that
         // result, so later reads don't run the specification again.
         components = new Lazy<IReadOnlyCollection<DemInstallSettings>>
         (
            () => base.Components.Where(d => specification.IsSatisfiedBy(d)).ToList()
         );
      }

      #endregion

      #region Upgrade operation

      protected override void UpgradeComponents()
      {
         //Optional parameters are provided - uninstall components before upgrade
         if (Parameters.OptionalParametersProvided)
         {
            // All components are uninstalled before any of them is reinstalled, so an uninstall
            // failure stops the run before any new install begins.
            UninstallComponents();
         }

         base.UpgradeComponents();
      }

      protected override void UpgradeComponent(DemInstallSettings component)
      {
         if (Parameters.OptionalParametersProvided)
         {
            // After the uninstall pass there is nothing left to upgrade in place, so a fresh
            // install is done with the supplied credentials.
            InstallDem(component);
         }
         else //Optional parameters are not provided - perform standard upgrade
         {
            UpgradeDem(component);
         }
      }
      #endregion

      #region Validation and pre-install operations

      [Progress("Dem upgrade validation", 1)]
      protected override bool Validate()
      {
         // Because of the short-circuit, service names are not checked when the base validation
         // already failed.
         return this.InvokeWithProgress
         (
            () => base.Validate() && ValidateServiceNames(CommonStrings.DemServiceNameTooLongMessage),
            Progress
         );
      }
      #endregion

      #region Upgrade functions

      [Progress("Update Dem configuration", 1, "ComponentsCount")]
      protected override void UpdateConfiguration(DemInstallSettings component)
      {
         try
         {
            // Reads the backup made for the component's current version and the backup name for
            // the new version, and migrates the configuration file from the old version string to
            // the new one.
            ConfigFileUpgrader.UpgradeDemConfigFileToLatest
            (
               GetBackupFileName(component.ConfigurationFile, component.Version),
               GetBackupFileName(component.ConfigurationFile, NewVersion),
               component.ConfigurationFile,
               component.Version.ToVersionString(),
               NewVersion.ToVersionString()
            );
         }
         catch (Exception e)
         {
            // The failed step is reported before throwing, so progress still records it. The
            // original exception is kept as the inner exception.
            ReportProgress(Progress, false);

            throw new UpgradeFailedException
            (
               CommonStrings.ErrorUpgradingBackupFile.FormatString
               (
                  component.ConfigurationFile,
                  e.Message
               ),
               e
            );
         }

         ReportProgress(Progress, true);
      }

      [Progress("Uninstall Dem", 1, "ComponentsCount, OptionalParameterProvided")]
      protected virtual void UninstallDem(DemInstallSettings component)
      {
         bool result = false;
         // The service is stopped before the installer runs, for both roles.
         StopService(component.ServiceName);

         // string.Equals is ordinal and case-sensitive. A role other than exactly "Worker" or
         // "Orchestrator" runs no installer, leaves result false, and aborts the upgrade.
         if (component.Role.Equals("Worker"))
         {
            // Removal gets an empty installation directory, unlike install and upgrade, which pass
            // component.InstallDirectory.
            string installationDirectory = string.Empty;
            string installerFolder = Path.GetDirectoryName(InstallerDownloadFile);
            // The log name carries the component name. For example, a component named "A" logs to
            // "Uninstall-DEM-A.log" under the install logs folder.
            string logFile = Path.Combine
               (Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Uninstall-DEM-{0}.log", component.Name));

            result = InstallationHelper.RunCommandLineInstaller
               (
                  installationDirectory,
                  installerFolder,
                  logFile,
                  null,
                  "vCAC-Dem-Remove",
                  "vCAC-Dem-Remove.Template.txt",
                  "vCAC-Dem-Remove.Comment.txt",
                  CommonStrings.ErrorUninstallingDem.FormatString(component.Name),
                  UninstallDemTextDictionary(component, "Uninstall-DEM-{0}.log"),
                  NotifyUserEvent,
                  NotifyDebuggerEvent,
                  NotifyInstallationFailedEvent
               );
         }
         else if (component.Role.Equals("Orchestrator"))
         {
            // Same flow as the worker branch, but with the orchestrator templates, "DEO" log names
            // and the orchestrator error message.
            string installationDirectory = string.Empty;
            string installerFolder = Path.GetDirectoryName(InstallerDownloadFile);
            string logFile = Path.Combine
               (Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Uninstall-DEO-{0}.log", component.Name));

            result = InstallationHelper.RunCommandLineInstaller
               (
                  installationDirectory,
                  installerFolder,
                  logFile,
                  null,
                  "vCAC-Deo-Remove",
                  "vCAC-Deo-Remove.Template.txt",
                  "vCAC-Deo-Remove.Comment.txt",
                  CommonStrings.ErrorUninstallingDeo.FormatString(component.Name),
                  UninstallDemTextDictionary(component, "Uninstall-DEO-{0}.log"),
                  NotifyUserEvent,
                  NotifyDebuggerEvent,
                  NotifyInstallationFailedEvent
               );
         }

         // Progress is reported for failures as well as successes, before any abort.
         ReportProgress(Progress, result);

         if (!result)
         {
            // The abort message uses the DEM uninstall text for both roles.
            AbortUpgrade(CommonStrings.ErrorUninstallingDem.FormatString(component.Name));
         }
      }

      [Progress("Install Dem", 1, "ComponentsCount, OptionalParameterProvided")]
      protected virtual void InstallDem(DemInstallSettings component)
      {
         bool result = false;
         // Role checks match the uninstall method. An unmatched role falls through with result
         // false and aborts.
         if (component.Role.Equals("Worker"))
         {
            // A fresh install goes back into the directory recorded for the existing component.
            string installationDirectory = component.InstallDirectory;
            string installerFolder = Path.GetDirectoryName(InstallerDownloadFile);
            string logFile = Path.Combine
               (Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Install-DEM-{0}.log", component.Name));

            result = InstallationHelper.RunCommandLineInstaller
               (
                  installationDirectory,
                  installerFolder,
                  logFile,
                  null,
                  "vCAC-Dem-Setup",
                  "vCAC-Dem-Setup.Template.txt",
                  "vCAC-Dem-Setup.Comment.txt",
                  CommonStrings.ErrorInstallingDem.FormatString(component.Name),
                  InstallDemTextDictionary(component, "Install-DEM-{0}.log"),
                  NotifyUserEvent,
                  NotifyDebuggerEvent,
                  NotifyInstallationFailedEvent
               );
         }
         else if (component.Role.Equals("Orchestrator"))
         {
            string installationDirectory = component.InstallDirectory;
            string installerFolder = Path.GetDirectoryName(InstallerDownloadFile);
            string logFile = Path.Combine
               (Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Install-DEO-{0}.log", component.Name));

            result = InstallationHelper.RunCommandLineInstaller
               (
                  installationDirectory,
                  installerFolder,
                  logFile,
                  null,
                  "vCAC-Deo-Setup",
                  "vCAC-Deo-Setup.Template.txt",
                  "vCAC-Deo-Setup.Comment.txt",
                  CommonStrings.ErrorInstallingDeo.FormatString(component.Name),
                  InstallDemTextDictionary(component, "Install-DEO-{0}.log"),
                  NotifyUserEvent,
                  NotifyDebuggerEvent,
                  NotifyInstallationFailedEvent
               );
         }

         // Reports the outcome before a possible abort, just as the uninstall path does.
         ReportProgress(Progress, result);

         if (!result)
         {
            AbortUpgrade(CommonStrings.ErrorInstallingDem.FormatString(component.Name));
         }
      }

      [Progress("Upgrade Dem", 2, "ComponentsCount, OptionalParameterNotProvided")]
      protected virtual void UpgradeDem(DemInstallSettings component)
      {
         // Stops the running service so the in-place upgrade can replace its files.
         StopService(component.ServiceName);

         string installationDirectory = component.InstallDirectory;
         string installerFolder = Path.GetDirectoryName(InstallerDownloadFile);
         // Uses the same "Install-DEM-{name}.log" name as a fresh worker install, whatever the
         // role.
         string logFile = Path.Combine
            (Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Install-DEM-{0}.log", component.Name));

         // This branch has no role check: both roles run the DEM upgrade templates with the
         // service dictionary, which keeps the existing service account and passes no passwords.
         bool result = InstallationHelper.RunCommandLineInstaller
            (
               installationDirectory,
               installerFolder,
               logFile,
               null,
               "vCAC-Dem-Upgrade",
               "vCAC-Dem-Upgrade.Template.txt",
               "vCAC-Dem-Upgrade.Comment.txt",
               CommonStrings.ErrorInstallingDem.FormatString(component.Name),
               InstallDemServiceTextDictionary(component),
               NotifyUserEvent,
               NotifyDebuggerEvent,
               NotifyInstallationFailedEvent
            );

         ReportProgress(Progress, result);

         if (!result)
         {
            AbortUpgrade(CommonStrings.ErrorInstallingDem.FormatString(component.Name));
         }
      }
      #endregion

      #region Private methods

      protected virtual void UninstallComponents()
      {
         // Iterates the filtered Components, so only components accepted by the specification are
         // backed up and removed.
         foreach (DemInstallSettings component in Components)
         {
            try
            {
               // The configuration is backed up before removal, because uninstalling may remove
               // the file that UpdateConfiguration later migrates.
               BackupFile(component.ConfigurationFile, component.Version, true);

               UninstallDem(component);
            }
            catch (Exception e)
            {
               // This always holds when the method is reached from UpgradeComponents. The extra
               // check only matters for other callers or overrides.
               if (Parameters.OptionalParametersProvided)
               {
                  AbortUpgrade(CommonStrings.WorkerComponentUpgradeFailedAfterUninstall.FormatString(Prefix, e.Message), e, false);
               }

               // Rethrows the original exception with its stack trace if AbortUpgrade returns.
               throw;
            }
         }
      }

      /// <summary>
      /// The logFile argument is a format pattern whose {0} becomes the component name, so
      /// "Uninstall-DEO-{0}.log" with name "B" gives "Uninstall-DEO-B.log".
      /// </summary>
      private static Dictionary<string, object> UninstallDemTextDictionary(DemInstallSettings dem, string logFile)
      {
         // The members of the anonymous object are turned into the dictionary that fills the
         // installer's template.
         return new
            {
               DemGuid = dem.ProductGuid,
               DemName = dem.Name,
               CleanDemName = FileOperationsHelper.CleanFileName(dem.Name),
               LogDir = Embed.GetInstallLogsFullPath(null),
               InstallLog = string.Format(CultureInfo.CurrentCulture, logFile, dem.Name)
            }
            .Dictionary();
      }

      /// <summary>
      /// Used only for in-place upgrades. It needs no Parameters, so it is static and carries no
      /// credentials.
      /// </summary>
      private static Dictionary<string, object> InstallDemServiceTextDictionary(DemInstallSettings dem)
      {
         // Rebuilds the component's service name from its role and name, then reads that service's
         // current logon account so the upgraded service keeps it.
         string serviceName = CommandConstants.DemServiceNameTemplate.FormatString(dem.Role, dem.Name);
         string serviceAccount = WindowsServiceHelper.GetServiceUserName(serviceName);
         return new
            {
               RepositoryHost = dem.RepositoryServiceHost,
               DemServiceAccount = serviceAccount,
               ManagerServiceHost = dem.ManagerServiceHost,
               LogDir = Embed.GetInstallLogsFullPath(null),
               InstallLog = string.Format(CultureInfo.CurrentCulture, "Install-DEM-{0}.log", dem.Name),
               DemGuid = dem.ProductGuid
            }
            .Dictionary();
      }

      /// <summary>
      /// An instance method because it reads the web and service credentials from Parameters, which
      /// are needed only for a fresh install after uninstalling.
      /// </summary>
      private Dictionary<string, object> InstallDemTextDictionary(DemInstallSettings dem, string logFile)
      {
         // Carries the component's own settings (directory, hosts, name, description, role,
         // instance name) so the reinstalled component matches the one removed.
         return new
            {
               DestinationDirectory = dem.InstallDirectory,
               RepositoryHost = dem.RepositoryServiceHost,
               WebUserName = Parameters.WebUserName,
               WebUserPassword = Parameters.WebUserPassword,
               ServiceUser = Parameters.ServiceUser,
               ServiceUserPassword = Parameters.ServiceUserPassword,
               DemName = dem.Name,
               CleanDemName = FileOperationsHelper.CleanFileName(dem.Name),
               DemDescription = dem.Description,
               DemRole = dem.Role,
               DemInstanceName = dem.InstanceName,
               ManagerHost = dem.ManagerServiceHost,
               LogDir = Embed.GetInstallLogsFullPath(null),
               InstallLog = string.Format(CultureInfo.CurrentCulture, logFile, dem.Name)
            }
            .Dictionary();
      }
      #endregion
   }
}
