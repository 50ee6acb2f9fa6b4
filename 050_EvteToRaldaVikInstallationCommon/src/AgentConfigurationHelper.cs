/*
 * Reads settings from an agent executable's .config file for the installer. The constructor maps
 * the agent type to a configuration section name. It copies that section's assembly and a shared
 * common agent assembly from the executable's folder into the folder given by
 * Embed.VcacAssemblyTempFolder, then opens the executable's configuration once. Every property
 * afterward reads from that one opened Configuration object. The endpoint, user name and password
 * come from the mapped agent section, the manager, VDI and EPI values from fixed section names,
 * and the repository address from appSettings.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.IO;
    using System.Globalization;

    public class AgentConfigurationHelper
    {

        /// <summary>
        /// Maps the accepted agentType keys to section names. The dictionary uses the default
        /// comparer, so keys match only with exact casing, for example "HyperV" but not "hyperv".
        /// </summary>
        private static Dictionary<string, string> agentSectionMapping = new Dictionary<string, string>()
        {
            { "vSphere", "WellaNor.Vrm.Agent.vSphere" },
            { "Xen", "WellaNor.Vrm.Agent.Xen" },
            { "HyperV", "WellaNor.Vrm.Agent.HyperV" }
        };

        private const string AgentSectionCommonAssemblyName = "WellaNor.Vrm.Agent.Common.dll";

        private string currentSectionName;

        private Configuration config;

        public AgentConfigurationHelper(string agentType, string agentExePath)
        {
            // An agentType outside the mapping skips both copies and leaves currentSectionName
            // null, but the configuration file is still opened below.
            if (agentSectionMapping.ContainsKey(agentType))
            {
                this.currentSectionName = agentSectionMapping[agentType];

                // the section name is the same as the assembly name
                string assemblyName = agentSectionMapping[agentType] + ".dll";

                // Receives the error text from both CopyFile calls in turn.
                string message = string.Empty;

                // copy the needed section assembly
                string serviceSectionSourcePath = Path.Combine(Path.GetDirectoryName(agentExePath), string.Format(CultureInfo.InvariantCulture, assemblyName));
                string serviceSectionDestinationPath = Path.Combine(Embed.VcacAssemblyTempFolder, assemblyName);
                // Overwrite is on, so a copy left by an earlier run is replaced.
                FileOperationsHelper.CopyFile(serviceSectionSourcePath, serviceSectionDestinationPath, overwrite: true, errorMessage: out message);

                // copy the common agent section assembly
                serviceSectionSourcePath = Path.Combine(Path.GetDirectoryName(agentExePath), string.Format(CultureInfo.InvariantCulture, AgentConfigurationHelper.AgentSectionCommonAssemblyName));
                serviceSectionDestinationPath = Path.Combine(Embed.VcacAssemblyTempFolder, AgentConfigurationHelper.AgentSectionCommonAssemblyName);
                FileOperationsHelper.CopyFile(serviceSectionSourcePath, serviceSectionDestinationPath, overwrite: true, errorMessage: out message);
            }
            //open the agent config file
            this.config = ConfigurationManager.OpenExeConfiguration(agentExePath);
        }

        public string ManagementEndpoint
        {
            get
            {
                // Reads the managementEndpointName attribute of the mapped section through
                // ElementInformation, which returns the value as an object that is then turned
                // into a string.
                return this.config.GetSection(this.currentSectionName).ElementInformation.Properties["managementEndpointName"].Value.ToString();
            }
        }

        public string RepositoryAddress
        {
            get
            {
                // Unlike the other getters, this reads a plain appSettings key rather than an
                // attribute of a custom section.
                return this.config.AppSettings.Settings["repositoryAddress"].Value;
            }
        }

        public string ManagerServiceAddress
        {
            get
            {
                return this.config.GetSection("serviceConfiguration").ElementInformation.Properties["vrmUrl"].Value.ToString();
            }
        }

        public string VDIType
        {
            get
            {
                return this.config.GetSection("vdiIntegrationConfiguration").ElementInformation.Properties["vdiType"].Value.ToString();
            }
        }

        public string VDIServer
        {
            get
            {
                return this.config.GetSection("vdiIntegrationConfiguration").ElementInformation.Properties["server"].Value.ToString();
            }
        }

        public string EPIType
        {
            get
            {
                return this.config.GetSection("epiIntegrationConfiguration").ElementInformation.Properties["epiType"].Value.ToString();
            }
        }

        public string EPIServer
        {
            get
            {
                return this.config.GetSection("epiIntegrationConfiguration").ElementInformation.Properties["server"].Value.ToString();
            }
        }

        public string UserName
        {
            get
            {
                // The user name and password are read from the mapped agent section in the same
                // way as the endpoint.
                return this.config.GetSection(this.currentSectionName).ElementInformation.Properties["username"].Value.ToString();
            }
        }

        public string Password
        {
            get
            {
                return this.config.GetSection(this.currentSectionName).ElementInformation.Properties["password"].Value.ToString();
            }
        }
    }
}
