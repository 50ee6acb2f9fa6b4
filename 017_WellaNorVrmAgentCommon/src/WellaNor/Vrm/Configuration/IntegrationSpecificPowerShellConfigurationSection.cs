using System.Configuration;
using WellaNor.Vrm.Agent.Common.Configuration;

namespace WellaNor.Vrm.Configuration
{
    /// <summary>
    /// the class used to configure the integration specific power shell resolver.
    /// </summary>
    public class IntegrationSpecificPowerShellConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// retrieve the integration specific configuration section from the given configuration file.
        /// </summary>
        /// <param name="configurationFilename">The configuration filename.</param>
        public static IntegrationSpecificPowerShellConfigurationSection GetSection(string configurationFilename)
        {
            // The section name is fixed. A null or empty filename falls back to the app domain
            // configuration file, and a missing file throws.
            return CustomConfigurationSection.GetSection<IntegrationSpecificPowerShellConfigurationSection>(
                            "WellaNor.Vrm.Agent.IntegrationSpecificPowerShell", configurationFilename);
        }

        /// <summary>
        /// The configured scripts directory, relative to the configuration file,
        /// or "Scripts" relative to the executing assembly.
        /// </summary>
        [ConfigurationProperty("scriptsDirectory", IsRequired = false, DefaultValue = "Scripts")]
        public string ScriptsDirectory
        {
            get
            {
                // This defaults to "Scripts" when the attribute is absent.
                return (string)base["scriptsDirectory"];
            }
        }

        /// <summary>
        /// This attribute is required, so loading fails without it.
        /// </summary>
        [ConfigurationProperty("registerScript", IsRequired = true)]
        public string RegisterScript
        {
            get
            {
                return (string)base["registerScript"];
            }
        }


        /// <summary>
        /// The default is an empty string, so an absent attribute gives "" rather than null.
        /// </summary>
        [ConfigurationProperty("registerScriptArguments", IsRequired = false, DefaultValue = "")]
        public string RegisterScriptArguments
        {
            get
            {
                return (string)base["registerScriptArguments"];
            }
        }

        /// <summary>
        /// This attribute is required, so loading fails without it.
        /// </summary>
        [ConfigurationProperty("unregisterScript", IsRequired = true)]
        public string UnregisterScript
        {
            get
            {
                return (string)base["unregisterScript"];
            }
        }

        /// <summary>
        /// The default is an empty string, so an absent attribute gives "" rather than null.
        /// </summary>
        [ConfigurationProperty("unregisterScriptArguments", IsRequired = false, DefaultValue = "")]
        public string UnregisterScriptArguments
        {
            get
            {
                return (string)base["unregisterScriptArguments"];
            }
        }
    }
}
