using System.Configuration;

namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// encompasses all the base properties of a custom configuration section.
    /// </summary>
    public class BaseIntegrationConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// gets the server name.
        /// </summary>
        [ConfigurationProperty("server", IsRequired = false, DefaultValue = "")]
        public string Server
        {
            get
            {
                // The attribute is optional with an empty default, so an absent attribute gives ""
                // rather than null.
                return (string)base["server"];
            }
        }
    }
}
