namespace EvteTo.RaldaVik.Management.Agent
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Represents the Configuration Manager Wrapper class
    /// </summary>
    public class ConfigurationManagerWrapper : IConfigurationManagerWrapper
    {
        /// <summary>
        /// Backup configuration file name Template
        /// </summary>
        private const string ConfigBackupFilenameTemplate = "{0}.bak";

        /// <summary>
        /// Lock guarding access to the configuration file
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// The configuration each section handed out by GetSection belongs to (the section's
        /// CurrentConfiguration, a member Mono's System.Configuration lacks).
        /// </summary>
        private static System.Runtime.CompilerServices.ConditionalWeakTable<ConfigurationSection, System.Configuration.Configuration> sectionConfigurations =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ConfigurationSection, System.Configuration.Configuration>();

        /// <summary>
        /// Logging Service
        /// </summary>
        private ILoggingService loggingService = new LoggingService();

        /// <summary>
        /// Saves the specified config section to the application configuration via ConfigurationManager
        /// static handler.
        /// </summary>
        /// <param name="configSection">The section to be saved.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void SaveSection(ConfigurationSection configSection)
        {
            // The lock is static, so it is shared by every instance. Monitor locks are reentrant,
            // so the nested BackupConfiguration and RestoreConfigurationFromBackup calls on the
            // same thread do not deadlock.
            lock (lockObject)
            {
                // The backup is taken before the try so it holds the file as it was before this
                // save. Backup failures are only logged, so the save still goes ahead and any
                // older .bak stays in place.
                this.BackupConfiguration(); // Cache a back up copy of the configuration file
                try
                {
                    // Open the configuration file
                    System.Configuration.Configuration configuration;
                    sectionConfigurations.TryGetValue(configSection, out configuration);
                    // A section built with new has no CurrentConfiguration, so it is attached to a
                    // freshly opened exe configuration. Add throws if a section of that name is
                    // already present, which leads to the restore below.
                    if (configuration == null)
                    {
                        configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                        configuration.Sections.Add(configSection.SectionInformation.Name, configSection);
                    }

                    // ForceSave writes the section even when it reports no changes. Full mode
                    // writes every property, not only the modified ones.
                    configSection.SectionInformation.ForceSave = true;
                    configuration.Save(ConfigurationSaveMode.Full);
                    // This drops the cached copy, so later ConfigurationManager reads pick up the
                    // saved file.
                    ConfigurationManager.RefreshSection(configSection.SectionInformation.Name);
                }
                catch (Exception e)
                {
                    loggingService.WriteDebugFormatted(ManagementAgentResources.ConfigurationFileUpdateFailedMessage, e);
                    loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationFileRestoringFromBackupMessage);
                    this.RestoreConfigurationFromBackup();
                }
            }
        }

        /// <summary>
        /// Returns the specified configuration section from the application configuration file via the
        /// configuration manager.
        ///
        /// If the section doesn't exist, a new empty instance is created and added to the configuration.
        /// </summary>
        /// <typeparam name="T">The type of the desired section.</typeparam>
        /// <param name="sectionName">The name of the desired section.</param>
        /// <returns>Instance of T
        ///          or an exception if the section can not be loaded</returns>
        public T GetSection<T>(string sectionName) where T : ConfigurationSection, new()
        {
            lock (lockObject)
            {
                System.Configuration.Configuration configuration;
                try
                {
                    configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                }
                catch (ConfigurationErrorsException e)
                {
                    loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationFileLoadFailedMessage, e);
                    loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationFileRestoringFromBackupMessage);
                    this.RestoreConfigurationFromBackup();
                    // This second open is not guarded. If the restored file still cannot be
                    // loaded, the exception goes to the caller.
                    configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                }

                // The cast throws if the stored section is of another type than T.
                T section = (T)configuration.GetSection(sectionName);
                if (section == null)
                {
                    section = new T();
                    // The new section is added only in memory and is written to disk only by a
                    // later save.
                    configuration.Sections.Add(sectionName, section);
                }

                ConfigurationManager.RefreshSection(section.SectionInformation.Name);
                sectionConfigurations.Remove(section);
                sectionConfigurations.Add(section, configuration);
                return section;
            }
        }

        /// <summary>
        /// Backup up existing configuration file
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void BackupConfiguration()
        {
            lock (lockObject)
            {
                try
                {
                    System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    // This appends ".bak" to the full path, so "Agent.exe.config" becomes
                    // "Agent.exe.config.bak" in the same folder.
                    string backupFilePath = string.Format(
                        CultureInfo.InvariantCulture,
                        ConfigBackupFilenameTemplate,
                        configuration.FilePath);
                    File.Copy(configuration.FilePath, backupFilePath, true);
                }
                catch (Exception e)
                {
                    loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationFileBackupFailedMessage, e);
                }
            }
        }

        /// <summary>
        /// Restore configuration from backup
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RestoreConfigurationFromBackup()
        {
            lock (lockObject)
            {
                try
                {
                    string configFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    // Restore rebuilds the backup name from the AppDomain config file path, so it
                    // finds the backup only while that path equals configuration.FilePath.
                    string backupConfigFilename = string.Format(
                        CultureInfo.InvariantCulture,
                        ConfigBackupFilenameTemplate,
                        configFilename);

                    // The backup is opened before the copy, so a ConfigurationErrorsException from
                    // that call leaves the live file untouched. Only that exception type is caught
                    // here; any other exception reaches the caller.
                    ConfigurationManager.OpenExeConfiguration(backupConfigFilename);
                    File.Copy(backupConfigFilename, configFilename, true);

                    loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationFileRestoredFromBackupMessage);
                }
                catch (ConfigurationErrorsException e)
                {
                    loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationFileRestoreFailedMessage, e);
                }
            }
        }
    }
}
