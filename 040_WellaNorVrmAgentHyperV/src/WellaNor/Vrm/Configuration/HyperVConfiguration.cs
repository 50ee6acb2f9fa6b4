using WellaNor.Vrm.Agent.Common.Configuration;
using System.Configuration;


namespace WellaNor.Vrm.Configuration
{
    /// <summary>
    /// Reads the Hyper-V agent configuration section.
    /// </summary>
    public static class HyperVConfiguration
    {
        public static HyperVSection GetHyperVSection(string configurationFilename)
        {
            // The section name must match the element name of the Hyper-V agent section in the
            // configuration file.
            return CustomConfigurationSection.GetSection<HyperVSection>("WellaNor.Vrm.Agent.HyperV", configurationFilename);
        }
    }

    /// <summary>
    /// Represents the Vrm Agent Configuration Section for Hyper-V systems.
    /// </summary>
    public class HyperVSection : ConfigurationSection
    {
        /// <summary>
        /// Gets username for accessing the Management Service.
        /// </summary>
        [ConfigurationProperty("username", IsRequired = true)]
        public string Username
        {
            get { return (string)this["username"]; }
        }

        /// <summary>
        /// Gets password for accessing the Management Service.
        /// </summary>
        [ConfigurationProperty("password", IsRequired = true)]
        public string Password
        {
            get { return (string)this["password"]; }
        }

       /// <summary>
        /// Gets ReadOnly.
        /// </summary>
        [ConfigurationProperty("read-only", IsRequired = true)]
        public bool ReadOnly
        {
            get { return (bool)this["read-only"]; }
        }

        /// <summary>
        /// Gets Shutdown Timeout.
        /// </summary>
        [ConfigurationProperty("shutdownTimeout", IsRequired = false, DefaultValue = "00:05:00")]
        public string ShutdownTimeout
        {
            // The default of five minutes is returned as text. Callers turn it into a TimeSpan
            // with TimeSpan.Parse, so a value in another format fails only when a shutdown or
            // reboot runs.
            get { return this["shutdownTimeout"].ToString(); }
        }
    }
}
