/*
 * Settings for the management agent component. When built from an installed component with a known
 * install folder, it points ConfigurationFile at the agent's exe.config there and throws if the
 * base found no version.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.IO;
    using ComponentHelper;

    public class ManagementAgentInstallSettings : InstallBasicServerSettings
    {
        private const string ConfigFileName = "EvteTo.RaldaVik.Management.Agent.exe.config";

        public ManagementAgentInstallSettings()
        {
            ComponentType = ComponentTypes.ManagementAgent;
        }

        public ManagementAgentInstallSettings(ComponentInfo component)
            : base(component)
        {
            // With no install folder, neither the config path nor the version check applies.
            if (InstallDirectory != null)
            {
                ConfigurationFile = Path.Combine(InstallDirectory, ConfigFileName);

                if (Version == null)
                {
                    throw new InvalidOperationException(CommonStrings.NeededInstallationFilesMissingMessage);
                }
            }
        }

        public string ConfigurationFile { get; private set; }
    }
}
