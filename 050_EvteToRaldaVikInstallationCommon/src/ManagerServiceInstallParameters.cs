namespace EvteTo.RaldaVik.Installation.Common
{
    using Utilities;

    /// <summary>
    /// Manager Service command parameters
    /// </summary>
    public class ManagerServiceInstallParameters : WebServiceCommonInstallParameters
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ManagerServiceInstallParameters()
        {
            // The service starts automatically unless told otherwise, and failover mode is off by
            // default, so a plain install yields a normal auto-start service.
            this.ManagerServiceStartAutomatically = true;
            this.ManagerServiceFailoverModeEnabled = false;
        }

        /// <summary>
        /// Gets or sets vCAC Server Manager Service startup type
        /// </summary>
        public bool ManagerServiceStartAutomatically { get; set; }

        /// <summary>
        /// Gets or sets vCAC Server Manager Service failover mode
        /// </summary>
        public bool ManagerServiceFailoverModeEnabled { get; set; }

        /// <summary>
        /// Gets or sets the certificate thumbprint for Manaher Service
        /// </summary>
        public string ManagerServiceCertificate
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
            // Base validation runs first because the logon-right checks below skip themselves once
            // a service user check has recorded DomainUserValidationFailed.
            base.ExecuteValidation();

            // Verify server components not already installed
            this.ValidationOutput.Add(CommonParameterValidations.VerifyServerComponentNotAlreadyInstalled("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\ManagerService"));

            // validate IIS state
            this.VerifyIisState(false);

            // Validate service user related parameters
            this.VerifyServiceUser(false);

            // Verify whether the user does not have DenyServiceLogOnRight
            if (!this.ValidationOutput.ContainsStatusCode(ValidationStatusCode.DomainUserValidationFailed))
            {
                // A successful result here means the user holds the deny right, which is a failure
                // for this install, so the usual sense of the result is turned around.
                ValidationResult denyLocalServiceRightsStatus = UserValidationHelper.VerifyUserPolicyRights(
                    CommandConstants.DenyServiceLogOnRight,
                    this.ServiceUser,
                    this.ServiceUserPassword);
                if (denyLocalServiceRightsStatus.IsSuccessful)
                {
                    // Both messages are joined with a single space: the general denial text naming
                    // the user, then the text specific to the Manager Service.
                    this.ValidationOutput.Add(new ValidationResult(
                        ValidationStatusCode.MissingPolicyRights,
                        "{0} {1}".FormatString(
                            CommonStrings.ServiceLogOnRightDeniedMessage.FormatString(this.ServiceUser),
                            CommonStrings.ManagerServiceServiceLogOnRightDeniedMessage)));
                }
                else
                {
                    // The user is checked for the positive service logon right only when no deny
                    // right was found, so at most one logon-right result is added.
                    this.ValidationOutput.Add(UserValidationHelper.VerifyUserPolicyRights(
                        CommandConstants.ServiceLogOnRight,
                        this.ServiceUser,
                        this.ServiceUserPassword));
                }
            }

            // Validate manager service-specific parameters
            if (!this.ValidationMode)
            {
                // The certificate is required only outside validation mode.
                this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(
                    this.GetMemberName(x => x.ManagerServiceCertificate),
                    this.ManagerServiceCertificate,
                    allowEmptyValue: false));

                // Repository certificate could be invalid if RaldaVikWebAddress is empty
                if (!string.IsNullOrEmpty(this.RaldaVikWebAddress))
                {
                    // Without a web address the URL would be malformed and the trust check would
                    // fail for a reason unrelated to the certificate, so it is skipped.
                    string url = CommandConstants.ModelManagerWebServiceUrlTemplate.FormatString(
                        this.RaldaVikWebAddress,
                        this.HttpsPort);
                    ValidationResult repositoryCertificateValidation =
                        ConnectivityValidationHelper.VerifyConnectionIsTrusted(url);

                    // A failed check keeps its status code and technical details but gets a
                    // message that names repository connectivity; a passing result is added as it
                    // is.
                    ValidationResult repositoryCertificateValidationCalculated =
                        repositoryCertificateValidation.IsSuccessful
                            ? repositoryCertificateValidation
                            : new ValidationResult(
                                repositoryCertificateValidation.StatusCode,
                                CommonStrings.RepositoryConnectivityValidationFailedMessage.FormatString(
                                    repositoryCertificateValidation.Message),
                                repositoryCertificateValidation.TechnicalInformation);

                    this.ValidationOutput.Add(repositoryCertificateValidationCalculated);
                }
            }
        }
    }
}
