using System;
using System.Configuration;
using System.Security;
using System.Globalization;

namespace WellaNor.Common.ConfigurationEncryptor
{

    /// <summary>
    /// Wraps one section of one configuration file, opened once in the constructor; every later
    /// edit and save works on that loaded copy, so changes made to the file elsewhere after
    /// construction are not seen.
    /// </summary>
    public class ConfigurationSectionEncryptor : IConfigurationSectionEncryptor
    {
        /// <summary>
        /// Must match the name of a provider registered under configProtectedData in the machine or
        /// application configuration, or ProtectSection throws.
        /// </summary>
        private const string ProtectedConfigurationProviderName = "VCAC_RsaProtectedConfigurationProvider";

        /// <summary>
        /// The configuration file name.
        /// </summary>
        string configFile;

        /// <summary>
        /// Name of the configuration section to encrypt.
        /// </summary>
        string sectionName;

        /// <summary>
        /// The configuration section to encrypt.
        /// </summary>
        ConfigurationSection configurationSection;

        /// <summary>
        /// The parent configuration object containing the configuration section to encrypt.
        /// </summary>
        Configuration configuration;

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="configFile">The full path including disk name of the configuration file.</param>
        /// <param name="sectionName">Name of the managed configuration section to encrypt.</param>
        public ConfigurationSectionEncryptor(string configFile, string sectionName)
        {
            this.configFile = configFile;
            this.sectionName = sectionName;

            var configMap = new ExeConfigurationFileMap { ExeConfigFilename = this.configFile };
            configuration = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            // GetSection returns null when the section is not declared, so the later calls fail on
            // a null section.
            configurationSection = configuration.GetSection(sectionName);
        }

        /// <summary>
        /// Encrypts the specified configuration section using the named protected configuration provider.
        /// For more information, see http://msdn.microsoft.com/library/system.configuration.sectioninformation.protectsection.aspx
        /// </summary>        
        public void ProtectConfigurationSection()
        {
            //Saving the changes to the config file is required to persist changes because we're decrypting the data, which requires the log on user being the same as the user that encrypted it
            //See http://msdn.microsoft.com/en-us/library/system.configuration.sectioninformation.protectsection(v=vs.110).aspx for more details
            configurationSection.SectionInformation.ProtectSection(ProtectedConfigurationProviderName);
            // Without ForceSave, an unchanged section may be skipped by Save and the protected
            // form would never reach the file.
            configurationSection.SectionInformation.ForceSave = true;
            // Full mode writes every property, not only modified ones, so the section is written
            // in encrypted form.
            configuration.Save(ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// Sets or replaces the value of the option specified.
        /// </summary>                
        public void SetConfigurationOption(string name, string value)
        {
            // Only appSettings-style sections are editable; the cast also yields null when the
            // section itself was not found.
            var settingsSection = configurationSection as AppSettingsSection;

            if (settingsSection == null)
            {
                throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "No supported section {0} found or section is of unsupported type", sectionName));
            }

            // Add is used only for new keys because Add on an existing key appends to its value
            // instead of replacing it.
            if (settingsSection.Settings[name] == null)
            {
                settingsSection.Settings.Add(name, value);
            }
            else
            {
                // The change stays in memory until something calls ProtectConfigurationSection,
                // which is the only method here that saves.
                settingsSection.Settings[name].Value = value;
            }
        }
    }
}
