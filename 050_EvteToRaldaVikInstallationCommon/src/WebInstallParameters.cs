namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using Utilities;

    /// <summary>
    /// Web portal command parameters
    /// </summary>
    public class WebInstallParameters : WebServiceCommonInstallParameters
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public WebInstallParameters()
        {
            // Defaults for the tenant and the admin user, so these two pass the required checks
            // below unless a caller clears them; the password has no default.
            this.DefaultTenant = "vsphere.local";
            this.VidmAdminUser = "administrator";
        }

        /// <summary>
        /// Gets or sets the certificate to register with Active Directory
        /// </summary>
        public string VraWebCertificateThumbprint { get; set; }

        /// <summary>
        /// Gets or sets the Default Tenant to register
        /// </summary>
        public string DefaultTenant { get; set; }

        /// <summary>
        /// Gets or sets the VIdmAdminUser to register against
        /// </summary>
        public string VidmAdminUser { get; set; }

        /// <summary>
        /// Gets or sets the VIdmAdminPassword with which to register
        /// </summary>
        public string VidmAdminPassword { get; set; }

        /// <summary>
        /// Gets or sets the web portal certificate thumbprint
        /// </summary>
        public string WebCertificate
        {
            // This is another name for SslCertificateThumbprint, so setting either one changes the
            // other.
            get { return this.SslCertificateThumbprint; }
            set { this.SslCertificateThumbprint = value; }
        }

        /// <summary>
        /// Execute command validation
        /// </summary>
        protected override void ExecuteValidation()
        {
            // Base validation runs first because the logon-right check below depends on whether it
            // recorded DomainUserValidationFailed for the service user.
            base.ExecuteValidation();

            // Verify server components not already installed
            this.ValidationOutput.Add(CommonParameterValidations.VerifyServerComponentNotAlreadyInstalled("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\Website"));

            // validate IIS state
            this.VerifyIisState(true);

            // Validate service user related parameters
            this.VerifyServiceUser(true);

            // Verify whether the user does not have DenyBatchLogOnRight
            if (!this.ValidationOutput.ContainsStatusCode(ValidationStatusCode.DomainUserValidationFailed))
            {
                // A successful result means the user holds the deny batch logon right, which makes
                // this a failure.
                ValidationResult denyBatchLogonRightStatus = UserValidationHelper.VerifyUserPolicyRights(
                    CommandConstants.DenyBatchLogOnRight,
                    this.ServiceUser,
                    this.ServiceUserPassword);
                if (denyBatchLogonRightStatus.IsSuccessful)
                {
                    this.ValidationOutput.Add(new ValidationResult(
                        ValidationStatusCode.MissingPolicyRights,
                        CommonStrings.BatchLogOnRightDeniedMessage.FormatString(this.ServiceUser)));
                }
                else
                {
                    // The batch logon right is checked only when no deny right was found, so
                    // exactly one of the two results is added.
                    this.ValidationOutput.Add(UserValidationHelper.VerifyUserPolicyRights(
                        CommandConstants.BatchLogOnRight,
                        this.ServiceUser,
                        this.ServiceUserPassword));
                }
            }

            // Validate web portal-specific parameters
            if (!this.ValidationMode)
            {
                this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(
                    this.GetMemberName(x => x.WebCertificate),
                    this.WebCertificate,
                    allowEmptyValue: false));

                // Each required-parameter result is kept in a variable as well as added, because
                // the remote checks below run only when all four have passed.
                ValidationResult repositoryTenantValidation = ParameterValidationHelper.VerifyRequiredParameter(
                    this.GetMemberName(x => x.DefaultTenant),
                    this.DefaultTenant);
                this.ValidationOutput.Add(repositoryTenantValidation);

                ValidationResult repositoryUsernameValidation = ParameterValidationHelper.VerifyRequiredParameter(
                    this.GetMemberName(x => x.VidmAdminUser),
                    this.VidmAdminUser);
                this.ValidationOutput.Add(repositoryUsernameValidation);

                ValidationResult repositoryPasswordValidation = ParameterValidationHelper.VerifyRequiredParameter(
                    this.GetMemberName(x => x.VidmAdminPassword),
                    this.VidmAdminPassword);
                this.ValidationOutput.Add(repositoryPasswordValidation);

                ValidationResult repositoryCertificateValidation = ParameterValidationHelper.VerifyRequiredParameter(
                    this.GetMemberName(x => x.VraWebCertificateThumbprint),
                    this.VraWebCertificateThumbprint);
                this.ValidationOutput.Add(repositoryCertificateValidation);

                // Verify the tenant credentials against the repository only when all of them are valid
                if (repositoryTenantValidation.IsSuccessful
                    && repositoryUsernameValidation.IsSuccessful
                    && repositoryPasswordValidation.IsSuccessful
                    && repositoryCertificateValidation.IsSuccessful
                    && !string.IsNullOrEmpty(this.VraAddress))
                {
                    // The same base URI serves both the trust check and the credential check, and
                    // both pin the expected certificate by thumbprint.
                    Uri baseUri = SyntaxHelper.GetValidUri(CommandConstants.HttpsApacheHostWithPort.FormatString(this.VraAddress));

                    // Verify repository certificate
                    this.ValidationOutput.Add(
                        ConnectivityValidationHelper.VerifyConnectionIsTrusted(
                            baseUri,
                            this.VraWebCertificateThumbprint));

                    // Verify tenant credentials against the repository
                    this.ValidationOutput.Add(
                        ComponentRegistryAuthenticationValidationHelper.VerifyComponentRegistryAdministrator(
                            baseUri,
                            this.DefaultTenant,
                            this.VidmAdminUser,
                            this.VidmAdminPassword,
                            this.VraWebCertificateThumbprint));
                }
            }
        }
    }
}
