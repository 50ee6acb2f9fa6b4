/*
 * Builds the install settings for one DEM instance. The component constructor first reads role,
 * manager host, repository address and description from the registry. If the instance's config
 * file exists, non-empty values from it then override Name and both service hosts. Only after that
 * is the install directory reduced to its root, the product GUID looked up and the service name
 * formed from role and Name.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Globalization;
    using System.IO;
    using ComponentHelper;
    using Microsoft.Win32;

    using Utilities;

    public class DemInstallSettings : WorkerInstallSettings
    {
        private const string ConfigFileName = "WellaNor.DEM.exe.config";
        private const string CoreCommonFileName = "WellaNor.Core.Common.dll";

        public DemInstallSettings()
        {
            ComponentType = ComponentTypes.Dem;
        }

        public DemInstallSettings(ComponentInfo component)
            : base(component)
        {
            var productInstanceId = Path.GetFileName(RegistryKey);
            // Parent key path with the trailing separator kept, e.g. A\B\Inst1 gives A\B\; the
            // value in it named after the instance holds the description.
            var registeredComponentPath = RegistryKey.Remove(RegistryKey.Length - productInstanceId.Length);

            string role;
            CommonUtilityHelper.GetLocalRegistryValue(RegistryKey, "Role", RegistryValueKind.String, out role);

            string managerServiceHost;
            CommonUtilityHelper.GetLocalRegistryValue(RegistryKey, "ManagerServiceHost", RegistryValueKind.String, out managerServiceHost);

            string repositoryAddress;
            CommonUtilityHelper.GetLocalRegistryValue(RegistryKey, "RepositoryAddress", RegistryValueKind.String, out repositoryAddress);

            string description;
            CommonUtilityHelper.GetLocalRegistryValue(registeredComponentPath, productInstanceId, RegistryValueKind.String, out description);

            Role = role;
            InstanceName = productInstanceId;
            RepositoryServiceHost = InstallationHelper.ParseServerFromUrl(repositoryAddress);
            ManagerServiceHost = managerServiceHost;
            Description = description;

            // ConfigurationFile must be built before InstallDirectory is replaced by the root
            // install path below, since the config sits in the unreduced folder.
            if (InstallDirectory != null)
            {
                ConfigurationFile = Path.Combine(InstallDirectory, ConfigFileName);

                if (File.Exists(ConfigurationFile))
                {
                    InitializeDemDataFromConfigFile();
                }

                InstallDirectory = Utility.GetRootInstallPath(InstallDirectory);

                // Version is only checked when an install folder is known.
                if (Version == null)
                {
                    throw new InvalidOperationException(CommonStrings.NeededInstallationFilesMissingMessage);
                }
            }
            
            string productGuid;
            // ProductGuid stays null when the instance id is not in the DEM product map.
            Utility.BuildDemProductInstanceMap().TryGetValue(productInstanceId, out productGuid);
            ProductGuid = productGuid;

            // Formed last so it uses Name as possibly overridden by the config file.
            ServiceName = string.Format(CultureInfo.InvariantCulture, CommonStrings.DEMServiceName, role, Name);
        }

        public string Role { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Each value replaces the registry-derived one only when the config file gives a non-empty
        /// string; addresses are reduced to their server part.
        /// </summary>
        private void InitializeDemDataFromConfigFile()
        {
            // Apply potential changes done by config tool
            string instanceName = ConfigurationFileSettingsHelper.GetNodeAttributeValue(ConfigurationFile, CommandConstants.AppSettingsLocation, CommandConstants.InstanceNameAppSetting, CommandConstants.AppSettingValueAttributeName);
            Name = !string.IsNullOrEmpty(instanceName) ? instanceName : Name;

            string repositoryAddress = ConfigurationFileSettingsHelper.GetNodeAttributeValue(ConfigurationFile, CommandConstants.AppSettingsLocation, CommandConstants.RepositoryAddressAppSetting, CommandConstants.AppSettingValueAttributeName);
            RepositoryServiceHost = !string.IsNullOrEmpty(repositoryAddress) ? InstallationHelper.ParseServerFromUrl(repositoryAddress) : RepositoryServiceHost;

            string managerServiceAddress = ConfigurationFileSettingsHelper.GetNodeAttributeValue(ConfigurationFile, CommandConstants.ManagerServiceEndpointLocation, CommandConstants.EndpointAddressAttributeName);
            ManagerServiceHost = !string.IsNullOrEmpty(managerServiceAddress) ? InstallationHelper.ParseServerFromUrl(managerServiceAddress) : ManagerServiceHost;
        }
    }
}
