/*
 * Loads the agent's typed configuration sections from the current AppDomain configuration file on
 * first use and keeps them for later reads, and also reads the SSO switch from appSettings. Each
 * static property calls CustomConfigurationSection.GetSection with a null file name, so a missing
 * configuration file surfaces as FileNotFoundException from the first property read. A loaded
 * section stays in its static field for the rest of the process. A null result, such as a section
 * absent from the file, is not kept, so the next read opens the file again.
 */
using System.Configuration;

namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// common settings class
    /// </summary>
    public class CommonSettings
    {
        /// <summary>
        /// core common configuration.
        /// </summary>
        private static ServiceConfigurationSection _coresection;

        /// <summary>
        /// timeouts configuration
        /// </summary>
        private static TimeoutsConfigurationSection _timeouts;

        /// <summary>
        /// endpoints configuration
        /// </summary>
        private static EndpointConfigurationSection _endpointsection;

        /// <summary>
        /// VDI integration configuration
        /// </summary>
        private static VdiIntegrationConfigurationSection _vdiIntegrationSection;

        /// <summary>
        /// EPI integration configuration
        /// </summary>
        private static EpiIntegrationConfigurationSection _epiIntegrationSection;


        /// <summary>
        /// gets the common settings.
        /// </summary>
        public static ServiceConfigurationSection Core
        {
            // Only the first read maps and opens the configuration file; later reads return the
            // same cached instance without touching the file.
            get
            {
                if (_coresection == null)
                {
                    // Passing null for the file name makes GetSection fall back to
                    // AppDomain.CurrentDomain.SetupInformation.ConfigurationFile.
                    _coresection = CustomConfigurationSection.GetSection<ServiceConfigurationSection>(
                        "serviceConfiguration", null);
                }
                return _coresection;
            }
        }

        /// <summary>
        /// gets the timeout configuration.
        /// </summary>
        public static TimeoutsConfigurationSection Timeouts
        {
            get
            {
                if (_timeouts == null)
                {
                    _timeouts = CustomConfigurationSection.GetSection<TimeoutsConfigurationSection>(
                        "timeoutsConfiguration", null);
                }
                return _timeouts;
            }
        }

        /// <summary>
        /// gets the endpoint configuration.
        /// </summary>
        public static EndpointConfigurationSection EndPoint
        {
            get
            {
                if (_endpointsection == null)
                {
                    _endpointsection = CustomConfigurationSection.GetSection<EndpointConfigurationSection>(
                        "endpointConfiguration", null);
                }
                return _endpointsection;
            }
        }

        /// <summary>
        /// gets the VDI integration configuration.
        /// </summary>
        public static VdiIntegrationConfigurationSection VdiIntegration
        {
            get
            {
                if (_vdiIntegrationSection == null)
                {
                    _vdiIntegrationSection = CustomConfigurationSection.GetSection<VdiIntegrationConfigurationSection>(
                        "vdiIntegrationConfiguration", null);
                }
                return _vdiIntegrationSection;
            }
        }

        /// <summary>
        /// Gets the EPI integration configuration.
        /// </summary>
        public static EpiIntegrationConfigurationSection EpiIntegration
        {
            get
            {
                if (_epiIntegrationSection == null)
                {
                    // If the file has no epiIntegrationConfiguration section, the field stays null
                    // and each access reopens the file.
                    _epiIntegrationSection = CustomConfigurationSection.GetSection<EpiIntegrationConfigurationSection>("epiIntegrationConfiguration", null);
                }
                return _epiIntegrationSection;
            }
        }

        /// <summary>
        /// Unlike the sections above, this reads ConfigurationManager.AppSettings rather than a
        /// mapped file, and it is evaluated on every call instead of being cached.
        /// </summary>
        public static bool EnableSSOAuthentication()
        {
            string ssoEnabled = ConfigurationManager.AppSettings[CommonConstants.EnableSSOAuthenticationAppSetting];
            bool isEnabled;
            // bool.TryParse accepts only "true" or "false" in any letter case, ignoring
            // surrounding whitespace. A missing key gives null, so TryParse fails and the method
            // returns false. For example, "TRUE" gives true, while "1" or "yes" gives false.
            if (bool.TryParse(ssoEnabled, out isEnabled))
            {
                return isEnabled;
            }
            return false;
        }
    }
}
