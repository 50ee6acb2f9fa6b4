namespace EvteTo.RaldaVik.Installation.Common
{
    /// <summary>
    /// The available installation types.
    /// </summary>
    public enum InstallationType
    {
        /// <summary>Complete installation type. In a single server setup all the services are installed.</summary>
        Complete = 0,

        /// <summary>Custom installation type. The user is prompted to select what to install.</summary>
        Custom = 1,

        /// <summary>Upgrade installation type. The current installation of vRealize Automation Core is updated to the new version.</summary>
        Upgrade = 2,

        /// <summary>Only the configuration of an installed component is applied.</summary>
        ConfigurationOnly = 3,

        /// <summary>The component and its configuration are installed.</summary>
        FullInstall = 4
    }
}
