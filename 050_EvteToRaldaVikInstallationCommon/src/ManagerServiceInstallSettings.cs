/*
 * Settings for the manager service. For an installed component with a known install folder, it
 * points ConfigurationFile at ManagerService.exe.config there and throws if the base found no
 * version.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.IO;
    using ComponentHelper;

    public class ManagerServiceInstallSettings : InstallBasicServerSettings
    {
        private const string ConfigFileName = "ManagerService.exe.config";

        public ManagerServiceInstallSettings()
        {
            ComponentType = ComponentTypes.ManagerService;
        }

        public ManagerServiceInstallSettings(ComponentInfo component)
            : base(component)
        {
            // Without an install folder, ConfigurationFile stays null and no version check is
            // made.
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
