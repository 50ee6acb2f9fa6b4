using System;
using System.Configuration;

namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// encompasses the configuration used for VDI integration.
    /// </summary>
    public class VdiIntegrationConfigurationSection : BaseIntegrationConfigurationSection
    {
        /// <summary>
        /// gets the type of the VDI.
        /// </summary>
        [ConfigurationProperty("vdiType", IsRequired = true)]
        public string VdiType
        {
            get
            {
                // This attribute is required, so loading the section fails without it.
                return (string) base["vdiType"];
            }
        }

        /// <summary>
        /// gets the time interval used when searching for a new virtual machine.
        /// </summary>
        [ConfigurationProperty("activeDirectoryInterval", IsRequired = false, DefaultValue = "00:00:15")]
        public TimeSpan ActiveDirectoryInterval
        {
            get
            {
                // The default "00:00:15" is 15 seconds between searches.
                return (TimeSpan) base["activeDirectoryInterval"];
            }
        }

        /// <summary>
        /// The default "00:30:00" is thirty minutes overall. With the 15-second interval, that
        /// allows about 120 searches.
        /// </summary>
        [ConfigurationProperty("activeDirectoryTimeout", IsRequired = false, DefaultValue = "00:30:00")]
        public TimeSpan ActiveDirectoryTimeout
        {
            get
            {
                return (TimeSpan)base["activeDirectoryTimeout"];
            }
        }

        /// <summary>
        /// The default "00:00:05" is five seconds.
        /// </summary>
        [ConfigurationProperty("activeDirectoryDelay", IsRequired = false, DefaultValue = "00:00:05")]
        public TimeSpan ActiveDirectoryDelay
        {
            get
            {
                return (TimeSpan)base["activeDirectoryDelay"];
            }
        }
    }
}
