/*
 * Installs the database component in a fixed order. It checks the parameters, downloads the server
 * setup file, runs the server installer with the database feature, and then runs the database
 * configuration tool with properties built from the parameters. In validation mode only the checks
 * run and true is returned. A false result from the server installer stops the run, and the
 * configuration tool's result becomes the method's result. The notify callbacks are passed to each
 * step, and the Repoutil count handler watches the configuration tool's log.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceProcess;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Class that provides logic for installing the components.
    /// </summary>
    public static class DatabaseInstaller
    {
        /// <summary>
        /// Installs the Database package.
        /// </summary>
        /// <param name="parameters">The parameters for the Database Installer.</param>
        /// <param name="notifyUserEvent">The event handler for user notifications.</param>
        /// <param name="notifyDebuggerEvent">The event handler for user notifications for debugging purpose.</param>
        /// <param name="notifyRepoutilCountEvent">The event handler for Repoutil completion count.</param>
        /// <param name="notifyInstallationFailedEvent">The event handler for reporting that the installation failed.</param>
        /// <returns>Whether the installation was successful.</returns>
        public static bool Install(DatabaseInstallParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent,
                                   NotifyRepoutilCallsCountEventHandler notifyRepoutilCountEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // In validation mode the user is told so before Validate runs, so the message appears
            // ahead of any outcome of the checks.
            if (parameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            parameters.Validate();

            // Validation mode ends here, after the checks and before anything is downloaded or
            // installed.
            if (parameters.ValidationMode)
            {
                return true;
            }

            // Download files
            InstallationHelper.DownloadInstaller(parameters, CommandConstants.ServerSetupFileName, notifyUserEvent, notifyDebuggerEvent);

            // Run Install command
            bool isCommandSuccessful = InstallationHelper.RunServerInstaller(parameters, CommandConstants.CustomInstallFeatureDatabase, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            // A false result ends the run here, so the configuration tool never starts after a
            // failed server install.
            if (!isCommandSuccessful)
            {
                // return false. The user already has been notified about failure.
                return false;
            }

            // The full log path returned here is stored under LogFolderPathPropertyName, next to a
            // fixed log file name. In the properties, boolean values are written as TRUE or FALSE
            // through ToUpperInvariant, the SQL password goes through
            // DataProtectionWrapper.Protect, the database name is trimmed, and the upgrade-run
            // flag is always TRUE.
            string logFilename = Embed.GetInstallLogsFullPath(parameters.InstallLogsFolder, notifyDebuggerEvent);

            // Run ConfigTool command, configure database
            var configDatabaseConfigToolCommandParameters = new Dictionary<string, object>
                                                                {
                                                                    { "VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR", parameters.InstallerFolder },
                                                                    { "VCAC_SERVER_DATABASE_SERVER_NAME", parameters.SqlServer },
                                                                    { "VCAC_SERVER_DATABASE_NAME", parameters.DatabaseName.Trim() },
                                                                    { "VCAC_SERVER_DATABASE_USE_WINDOWS_CREDENTIALS", parameters.UseWindowsAuthentication.ToString().ToUpperInvariant() },
                                                                    { "VCAC_SERVER_DATABASE_USERNAME", parameters.SqlUser },
                                                                    { "VCAC_SERVER_DATABASE_PASSWORD", DataProtectionWrapper.Protect(parameters.SqlUserPassword) },
                                                                    { "VCAC_SERVER_DATABASE_USE_EXISTING_DATABASE", parameters.UseExistingDatabase },
                                                                    { "VCAC_SERVER_DATABASE_DATAFILE_PATH", parameters.DataPath },
                                                                    { "VCAC_SERVER_DATABASE_LOGFILE_PATH", parameters.LogPath },
                                                                    { "VCAC_SERVER_DATABASE_INSTALLDIR", parameters.InstallationPath },
                                                                    { "VCAC_SERVER_DATABASE_UPGRADE_RUN", true.ToString().ToUpperInvariant() },
                                                                    { InstallationHelper.LogFolderPathPropertyName, logFilename },
                                                                    { "VCAC_INSTALL_LOG_FILENAME", "vCAC-Config.log" },
                                                                    { "VCAC_SERVER_DATABASE_USE_SSL_ENCRYPTION", parameters.UseEncryption.ToString().ToUpperInvariant() },
                                                                    { "VCAC_CONFIG_TOOL_DESTINATION_PATH", InstallationHelper.GetConfigToolDestinationPath(parameters.InstallationPath) }
                                                                };
            // The three names are the step's display name, its template file and its comment file.
            // The first argument is false, as in each configuration step these installers run.
            var databaseConfigToolCommandLineInstaller = new CommandLineInstallerBaseClass(false, "vCAC-Server-Custom-Database-ConfigTool", "vCAC-Server-Custom-Database-ConfigTool.Template.txt", "vCAC-Server-Custom-Database-ConfigTool.Comment.txt");
            databaseConfigToolCommandLineInstaller.Add(configDatabaseConfigToolCommandParameters);
            databaseConfigToolCommandLineInstaller.PopupErrorMessage = CommonStrings.ErrorInstallingVcacServerConfigToolCommandLineInstaller;
            databaseConfigToolCommandLineInstaller.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            // Gives the Repoutil count handler to the tool so completion counts are reported from
            // the tool's log while it runs.
            databaseConfigToolCommandLineInstaller.SetLogFileToMonitor(notifyRepoutilCountEvent);
            // The properties file name is passed together with this assembly. The returned flag is
            // the final result of Install.
            var isDatabaseConfigured = databaseConfigToolCommandLineInstaller.Config("ConfigToolProperties.vCAC-Server-Database-ConfigTool.xml", Assembly.GetExecutingAssembly());

            return isDatabaseConfigured;
        }
    }
}
