/*
 * Settings for the WAPI component, built from its registry key and install folder. The constructor
 * reads the HTTPS port and fixes the product GUID and log listener name. It then places both
 * config files under the component's folder, and only after that reduces InstallDirectory to the
 * root install path.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.IO;
    using ComponentHelper;
    using Microsoft.Win32;

    using Utilities;

    public class WapiInstallSettings : InstallBasicServerSettings
    {
        private const string ConfigFileName = "Web.config";
        private const string ConfigToolConfigFileName = @"ConfigTool\Vcac-Config.exe.config";
        private const string ProductCode = "5632CEF4-7CEC-4603-8935-86DCD049304F";
        private const string LogListenerName = "Rolling Flat File Trace Listener";

        public WapiInstallSettings()
        {
            ComponentType = ComponentTypes.WAPI;
        }

        public WapiInstallSettings(ComponentInfo component)
            : base(component)
        {
            string port;
            CommonUtilityHelper.GetLocalRegistryValue(RegistryKey, "HttpsPort", RegistryValueKind.String, out port);

            ProductGuid = ProductCode;
            LogFileListenerName = LogListenerName;

            int portNumber;
            // Port keeps its previous value when the registry value is missing or not a number,
            // e.g. "443" sets 443 but "abc" sets nothing.
            if (port != null && int.TryParse(port, out portNumber))
            {
                Port = portNumber;
            }

            // Needs a non-null InstallDirectory, since Path.Combine throws on null; the config
            // tool file ends up at ConfigTool\Vcac-Config.exe.config under that folder.
            ConfigurationFile = Path.Combine(InstallDirectory, ConfigFileName);
            ConfigToolConfigurationFile = Path.Combine(InstallDirectory, ConfigToolConfigFileName);

            InstallDirectory = Utility.GetRootInstallPath(InstallDirectory);

            WebsiteName = Name;

            if (Version == null)
            {
                throw new InvalidOperationException(CommonStrings.NeededInstallationFilesMissingMessage);
            }
        }

        public string RepositoryServiceHost { get; set; }

        public string ProductGuid { get; set; }

        public string ConfigurationFile { get; set; }

        public string ConfigToolConfigurationFile { get; set; }

        public string WebsiteName { get; set; }

        public string LogFileListenerName { get; set; }
    }
}
