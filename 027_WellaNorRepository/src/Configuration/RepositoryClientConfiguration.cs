using System;
using System.Configuration;
using WellaNor.Common.ConfigurationEncryptor;

namespace WellaNor.Repository.Configuration
{
    /// <summary>
    /// The RepositoryClientConfiguration stores windows security user and password information (securely) for Repository Service(s)
    /// The utility provides several methods to set and remove domain user and password
    /// </summary>
    public static class RepositoryClientConfiguration
    {
        /// <summary>
        /// method to set the repository client credentials
        /// </summary>
        /// <param name="configFileName">The configuration file in which the repositoryClientCredentials are stored</param>
        /// <param name="userName">The user name to store</param>
        /// <param name="password">The password to store</param>
        public static void SetRepositoryClientCredentials(string configFileName, string userName, string password)
        {
            // A null domain is passed on to the four-argument overload and stored as the domain
            // value.
            SetRepositoryClientCredentials(configFileName, userName, password, null);
        }

        /// <summary>
        /// Method to set the repository client credentials
        /// </summary>
        /// <param name="configFileName">the configuration file in which the repositoryClientCredentials are stored</param>
        /// <param name="userName">the user name to store</param>
        /// <param name="password">the password to store</param>
        /// <param name="domain">the domain to store</param>
        public static void SetRepositoryClientCredentials(string configFileName, string userName, string password, string domain)
        {
            // if no config file specified use host ocnfig file
            if (string.IsNullOrEmpty(configFileName))
            {
                // Points to app.config
                configFileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            }

            // Mapping the file lets any exe configuration file be edited, not only the one for the
            // running process.
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFileName };

            var config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            var appSettingsSection = config.GetSection("repositoryClientCredentials");

            // The empty section is saved first so the encryptor, which reopens the file by name,
            // can find the section.
            if (appSettingsSection == null)
            {
                appSettingsSection = new AppSettingsSection();
                config.Sections.Add("repositoryClientCredentials", appSettingsSection);
                config.Save(ConfigurationSaveMode.Modified);
            }

            var configurationSectionEncryptor = new ConfigurationSectionEncryptor(configFileName, "repositoryClientCredentials");

            configurationSectionEncryptor.SetConfigurationOption("repositoryClientUserName", userName);
            configurationSectionEncryptor.SetConfigurationOption("repositoryClientPassword", password);
            configurationSectionEncryptor.SetConfigurationOption("repositoryClientDomain", domain);

            // Encryption runs after all three values are written, so they are never left
            // unprotected once this method succeeds.
            configurationSectionEncryptor.ProtectConfigurationSection();
        }

        /// <summary>
        /// Method to remove the repository client credentials information
        /// </summary>
        /// <param name="configFileName">The configuration file in which the repositoryClientCredentials are stored</param>
        public static void RemoveRepositoryClientCredentials(string configFileName)
        {
            // if no config file specified use host config file
            if (string.IsNullOrEmpty(configFileName))
            {
                // Points to app.config
                configFileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            }

            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFileName };

            var config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            var appSettingsSection = config.GetSection("repositoryClientCredentials");

            // When there is no section the file is left unchanged and no error is raised, so
            // calling this again is harmless.
            if (appSettingsSection != null)
            {
                config.Sections.Remove("repositoryClientCredentials");
                config.Save(ConfigurationSaveMode.Modified);
            }
        }
    }
}
