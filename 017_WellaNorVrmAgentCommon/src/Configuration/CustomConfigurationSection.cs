using System;
using System.Configuration;
using System.IO;

namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// custom configuration section
    /// </summary>
    public static class CustomConfigurationSection
    {
        /// <summary>
        /// retrieves the configuration section from the given location.
        /// </summary>
        /// <typeparam name="TSection">Configuration Section type.</typeparam>
        /// <param name="sectionName">The configuration Section name to retrieve.</param>
        /// <param name="configurationFilename">Where the section is to be retrieved from. Sequentially, as given, the appdomain config file, and then the appdomain name as a standalone, executed, configuration file.</param>
        /// <returns>Returns the configuration section if found, throws an excpetion if not found in the applicable configuration files.</returns>
        public static TSection GetSection<TSection>(string sectionName, string configurationFilename) where TSection : ConfigurationSection
        {
            // A null or empty name falls back to the running app domain's configuration file.
            if (string.IsNullOrEmpty(configurationFilename))
            {
                configurationFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            }

            // The file is checked first, so a missing file gives a localized message that names
            // the path.
            if (!File.Exists(configurationFilename))
            {
                throw new FileNotFoundException(String.Format(CommonResources.ConfigurationFileDoesNotExist,
                                                              configurationFilename), configurationFilename);
            }
            // A file map lets any file be opened as an exe configuration, independent of the
            // running executable.
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configurationFilename };
            System.Configuration.Configuration appDomainConfiguration = ConfigurationManager.OpenMappedExeConfiguration(
                fileMap, ConfigurationUserLevel.None);

            // The result is null when the section is not declared. If it is declared with another
            // handler type, the cast throws InvalidCastException.
            return (TSection)appDomainConfiguration.GetSection(sectionName);
        }
    }
}
