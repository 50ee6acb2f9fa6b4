namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// This class represents upgrade parameters for the RaldaVik server components.
    /// </summary>
    public class ServerUpgradeParameters : InstallParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerUpgradeParameters"/> class.
        /// </summary>
        public ServerUpgradeParameters()
        {
            // Defaults for the component registry login; VidmAdminPassword has no default.
            this.DefaultTenant = "vsphere.local";
            this.VidmAdminUser = "administrator";
            this.ManagerServiceFailoverModeEnabled = false;
        }

        /// <summary>
        /// Gets or sets the service user name
        /// </summary>
        /// <value>The service user</value>
        public string ServiceUser { get; set; }

        /// <summary>
        /// Gets or sets the password of the Service User.
        /// </summary>
        /// <value>Password for the Service User.</value>
        public string ServiceUserPassword { get; set; }

        /// <summary>
        /// Gets or sets the address of the vRA instance where VIDM Component Registry is located.
        /// </summary>
        /// <value>The vRA address.</value>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string VraAddress { get; set; }

        /// <summary>
        /// Default tenant, "vsphere.local" by default.
        /// </summary>
        public string DefaultTenant { get; set; }

        /// <summary>
        /// Default VIDM user, "administrator" by default.
        /// </summary>
        public string VidmAdminUser { get; set; }

        /// <summary>
        /// The password for the default VIDM user.
        /// </summary>
        public string VidmAdminPassword { get; set; }

        /// <summary>
        /// Gets or sets the web thumbprint of the vRA instance where VIDM Component Registry is located.
        /// </summary>
        /// <value>The vRA web certificate thumbprint.</value>
        public string VraWebCertificateThumbprint { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Manager Service has been configured for failover mode.
        /// </summary>
        /// <value>True if Manager Service is configured in failover mode, false otherwise.</value>
        public bool ManagerServiceFailoverModeEnabled { get; set; }

        /// <summary>
        /// Execute parameter validation
        /// This is the method called from the Execute(parameters) method of Utilities.Command.
        /// Each concrete parameters class should implement this method.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // Copied to a list because it is enumerated twice below.
            var installedComponentsList = new List<InstallBasicServerSettings>(InstalledComponentsHelper.InstalledComponentList());

            var mmdSettings = installedComponentsList.OfType<ManagementModelDataInstallSettings>().FirstOrDefault();

            // Only an installed management model data component older than major version 7
            // triggers the registry checks; without one there is no such step.
            bool require72CrcUpgradeStep = (mmdSettings != null && mmdSettings.Version.Major < 7);

            if (require72CrcUpgradeStep)
            {
                // VraAddress is used here without a required check; the thumbprint is passed to
                // both calls so both trust the same certificate.
                Uri endpoint = SyntaxHelper.GetValidUri(CommandConstants.HttpsApacheHostWithPort.FormatString(this.VraAddress));

                this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyConnectionIsTrusted(endpoint, this.VraWebCertificateThumbprint));

                this.ValidationOutput.Add(ComponentRegistryAuthenticationValidationHelper.VerifyComponentRegistryAdministrator(endpoint, this.DefaultTenant, this.VidmAdminUser, this.VidmAdminPassword, this.VraWebCertificateThumbprint));
            }

            // Java is needed when either a SQL Server or a management model data component is
            // installed, whatever its version.
            bool require70MmdUpgradeStep = installedComponentsList.Any(component => component is MssqlServerInstallSettings || component is ManagementModelDataInstallSettings);

            if (require70MmdUpgradeStep && !CommonUtilityHelper.CheckJava())
            {
                this.ValidationOutput.Add(new ValidationResult(ValidationStatusCode.JavaMissing, CommonUtilityHelper.JavaMissingMessage));
            }

            if (CommonUtilityHelper.CheckIfRebootIsPending())
            {
                this.ValidationOutput.Add(new ValidationResult(ValidationStatusCode.RebootPending, CommonStrings.RebootIsPendingMessage));
            }
        }
    }
}
