/*
 * Builds the install settings for one agent instance from the local machine. The component
 * constructor reads the instance's registry key for its type and VDI version. It then finds the
 * Windows service's ImagePath to locate the executable and derives the install folder and config
 * file from it. LoadConfigurationSettings then reads the agent's config through
 * AgentConfigurationHelper, keyed by Type, so it must run after the component constructor has set
 * Type and the executable path.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Globalization;
    using System.IO;
    using ComponentHelper;
    using Microsoft.Win32;

    using Utilities;

    public class AgentInstallSettings : WorkerInstallSettings
    {
        private const string ConfigFileName = "VRMAgent.exe.config";
        private const string AgentServiceRegKey = @"SYSTEM\CurrentControlSet\Services";
        /// <summary>
        /// Executable path taken from the service's ImagePath value; it is null after the
        /// parameterless constructor, which makes LoadConfigurationSettings return without doing
        /// anything.
        /// </summary>
        private string exePath;

        public AgentInstallSettings()
        {
            ComponentType = ComponentTypes.Agent;
        }

        public AgentInstallSettings(ComponentInfo component)
            : base(component)
        {
            // The instance id is the last segment of the registry key, e.g. a key ending in
            // \A\Inst1 gives Inst1.
            var productInstanceId = Path.GetFileName(RegistryKey);
            string type;

            CommonUtilityHelper.GetLocalRegistryValue(RegistryKey, "Type", RegistryValueKind.String, out type);
            string vdiVersion;
            CommonUtilityHelper.GetLocalRegistryValue(RegistryKey, "VdiXenDesktopVersion", RegistryValueKind.String, out vdiVersion);

            // The service name depends on Name from the base settings, so the ImagePath lookup
            // below depends on it too.
            ServiceName = string.Format(CultureInfo.InvariantCulture, CommonStrings.AgentServiceName, Name);
            CommonUtilityHelper.GetLocalRegistryValue(Path.Combine(AgentServiceRegKey, ServiceName), "ImagePath", RegistryValueKind.ExpandString, out this.exePath);

            Type = type;
            InstanceName = productInstanceId;
            VdiVersion = vdiVersion;

            string productGuid;
            // ProductGuid stays null when the instance id is not in the agent product map.
            Utility.BuildAgentProductInstanceMap().TryGetValue(productInstanceId, out productGuid);
            ProductGuid = productGuid;

            // Without an ImagePath, InstallDirectory and ConfigurationFile stay unset and the
            // Version check is skipped.
            if (string.IsNullOrEmpty(this.exePath))
            {
                return;
            }

            // Strips surrounding quotes so FileInfo gets a plain path, e.g. "C:\A B\VRMAgent.exe"
            // becomes C:\A B\VRMAgent.exe.
            this.exePath = this.exePath.Trim('\"');

            if (Version == null)
            {
                throw new InvalidOperationException(CommonStrings.NeededInstallationFilesMissingMessage);
            }

            // ConfigurationFile sits beside the executable, while InstallDirectory is reduced to
            // the root install path; for C:\A B\VRMAgent.exe the config is C:\A
            // B\VRMAgent.exe.config.
            var installDirectory = new FileInfo(this.exePath).DirectoryName;
            InstallDirectory = Utility.GetRootInstallPath(installDirectory);
            ConfigurationFile = Path.Combine(installDirectory, ConfigFileName);
        }

        public string Endpoint { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        public string Type { get; set; }

        public string EpiType { get; set; }

        public string EpiServer { get; set; }

        public string VdiType { get; set; }

        public string VdiVersion { get; set; }

        public string VdiServer { get; set; }

        public string HyperVUser { get; set; }

        public string HyperVPassword { get; set; }

        public string XenUser { get; set; }

        public string XenPassword { get; set; }

        public string SetupName { get; set; }

        public string SetupTemplateFileName { get; set; }

        public string SetupTemplateCommentFileName { get; set; }

        public void LoadConfigurationSettings()
        {
            if (string.IsNullOrEmpty(this.exePath))
            {
                return;
            }

            // Only the fields for the agent's Type are filled; an unlisted Type sets none of them
            // but still sets the two service hosts below.
            var agentConfigurationHelper = new AgentConfigurationHelper(Type, this.exePath);

            switch (Type)
            {
                case "vSphere":
                    Endpoint = agentConfigurationHelper.ManagementEndpoint;
                    break;

                case "Xen":
                    XenUser = agentConfigurationHelper.UserName;
                    XenPassword = agentConfigurationHelper.Password;
                    break;

                case "HyperV":
                    HyperVUser = agentConfigurationHelper.UserName;
                    HyperVPassword = agentConfigurationHelper.Password;
                    break;

                case "VdiPowerShell":
                    VdiType = agentConfigurationHelper.VDIType;
                    VdiServer = agentConfigurationHelper.VDIServer;
                    break;

                case "EpiPowerShell":
                    EpiServer = agentConfigurationHelper.EPIServer;
                    EpiType = agentConfigurationHelper.EPIType;
                    break;
            }

            // Both addresses are stored as server names only, parsed out of the configured URLs.
            string repositoryServiceAddress = agentConfigurationHelper.RepositoryAddress;
            RepositoryServiceHost = InstallationHelper.ParseServerFromUrl(repositoryServiceAddress);

            string managerServiceAddress = agentConfigurationHelper.ManagerServiceAddress;
            ManagerServiceHost = InstallationHelper.ParseServerFromUrl(managerServiceAddress);
        }
    }
}
