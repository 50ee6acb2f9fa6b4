using System.Configuration;

namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// encompasses the configuration used for EPI integration.
    /// </summary>
    public class EpiIntegrationConfigurationSection : BaseIntegrationConfigurationSection
    {
        /// <summary>
        /// gets the EPI type.
        /// </summary>
        [ConfigurationProperty("epiType", IsRequired = true)]
        public string EpiType
        {
            // This attribute is required, so loading the section fails when it is absent.
            get
            {
                return (string)base["epiType"];
            }
        }
    }
}
