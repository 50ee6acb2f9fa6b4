using System.Configuration;

namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// Endpoint Configuration Section
    /// </summary>
    public class EndpointConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Endpoint Configuration section
        /// </summary>
        public EndpointConfigurationSection()
        {
        }

        /// <summary>
        /// Name of the endpoint file
        /// </summary>
        [ConfigurationProperty("endpointTypeFile", IsRequired = true)]
        public string EndpointTypeFile
        {
            get
            {
                // The attribute is required, so loading fails before this getter can see a missing
                // value.
                return base["endpointTypeFile"].ToString();
            }
        }
    }
}
