/*
 * Settings for the model manager web service. For an installed component with a known folder, it
 * points ConfigurationFile at web.config there, checks that a version was found and uses the
 * component Name as the website name.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.IO;
    using ComponentHelper;

    public class ManagementModelWebServiceInstallSettings : InstallBasicServerSettings
    {
        private const string ConfigFileName = "web.config";

        public ManagementModelWebServiceInstallSettings()
        {
            ComponentType = ComponentTypes.ModelManagerWeb;
        }

        public ManagementModelWebServiceInstallSettings(ComponentInfo component)
            : base(component)
        {
            if (InstallDirectory != null)
            {
                ConfigurationFile = Path.Combine(InstallDirectory, ConfigFileName);

                if (Version == null)
                {
                    throw new InvalidOperationException(CommonStrings.NeededInstallationFilesMissingMessage);
                }


                // WebsiteName stays null when no install folder was found.
                WebsiteName = Name;
            }
        }

        public string ConfigurationFile { get; private set; }

        public string WebsiteName { get; private set; }
    }
}
