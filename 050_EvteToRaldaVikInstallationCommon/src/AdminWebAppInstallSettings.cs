namespace EvteTo.RaldaVik.Installation.Common
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using EvteTo.RaldaVik.ComponentHelper;

    #endregion

    /// <summary>
    /// This class represents information about a selected RaldaVik component (RaldaVikWebServer).
    /// </summary>
    public class AdminWebAppInstallSettings : InstallBasicServerSettings
    {
        /// <summary>
        /// The ConfigFileName
        /// </summary>
        private const string ConfigFileName = "web.config";

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminWebAppInstallSettings"/> class.
        /// </summary>
        public AdminWebAppInstallSettings()
        {
            this.ComponentType = ComponentTypes.Website;
            this.Servers = new List<InstallBasicServerSettings>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminWebAppInstallSettings"/> class.
        /// </summary>
        /// <param name="component">Input component of which to initialize from.</param>
        public AdminWebAppInstallSettings(ComponentInfo component)
            : base(component)
        {
            this.Servers = new List<InstallBasicServerSettings>();
            // The site name is taken from the component name.
            this.WebsiteName = component.Name;
            // Without an install directory the config file and bin paths stay null and no version
            // check is made.
            if (this.InstallDirectory != null)
            {
                this.ConfigurationFile = Path.Combine(this.InstallDirectory, ConfigFileName);
                // An install directory with no version means the installed files are incomplete,
                // so construction fails rather than returning partial settings.
                if (this.Version == null)
                {
                    throw new InvalidOperationException(CommonStrings.NeededInstallationFilesMissingMessage);
                }

                this.BinDirectory = Path.Combine(this.InstallDirectory, "bin");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether site supports web farms
        /// </summary>
        /// <value>True if site support web farm otherwise - false.</value>
        public bool WebFarmSupport { get; set; }

        /// <summary>
        /// Gets the servers.  
        /// </summary>
        /// <value>The server list.</value>
        public ICollection<InstallBasicServerSettings> Servers { get; private set; }

        /// <summary>
        /// Gets the configuration file name.
        /// </summary>
        /// <value>The configuration file name.</value>
        public string ConfigurationFile { get; private set; }

        /// <summary>
        /// Gets the path to the bin directory of the RaldaVik service.
        /// </summary>
        /// <value>The path to the directory  where the service assemblies are located.</value>
        public string BinDirectory { get; private set; }

        /// <summary>
        /// Gets the name of the web site.
        /// </summary>
        /// <value>The name of the web site.</value>
        public string WebsiteName { get; private set; }
    }
}
