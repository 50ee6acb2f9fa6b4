namespace EvteTo.RaldaVik.Installation.Common
{
    using System;

    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// The LogInsight installation parameters.
    /// </summary>
    public class LogInsightAgentInstallParameters : InstallParameters
    {
        /// <summary>
        /// Initializes a new instance of the LogInsightAgentInstallParameters class
        /// </summary>
        public LogInsightAgentInstallParameters()
        {
            // The default for the protocol
            this.ServerProtocol = "cfapi";
        }

        /// <summary>
        /// Gets or sets the LogInsight server address.
        /// </summary>
        public string ServerHost { get; set; }

        /// <summary>
        /// Gets or sets the LogInsight server protocol.
        /// </summary>
        public string ServerProtocol { get; set; }

        /// <summary>
        /// Gets or sets the LogInsight server port.
        /// </summary>
        public string ServerPort { get; set; }

        /// <summary>
        /// Gets or sets the LogInsight agent service user name.
        /// </summary>
        public string ServiceUserName { get; set; }

        /// <summary>
        /// Gets or sets the LogInsight agent service user password.
        /// </summary>
        public string ServicePassword { get; set; }

        /// <summary>
        /// Validates the parameters.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // Base validation runs first so its results come before the agent-specific ones.
            base.ExecuteValidation();

            // Service does not exist
            this.ValidationOutput.Add(CommonParameterValidations.VerifyWindowsServiceDoesNotExist("LogInsightAgentService"));

            // server host name must be provided
            ValidationResult serverHostParameterValidation = ParameterValidationHelper.VerifyRequiredParameter("SERVER_HOST", this.ServerHost);
            this.ValidationOutput.Add(serverHostParameterValidation);
            // The host name is resolved only when one is supplied, so an empty value produces a
            // single failure rather than two.
            if (serverHostParameterValidation.IsSuccessful)
            {
                // can the server be resolved
                this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyHostNameCanBeResolved(this.ServerHost, CommonStrings.LogInsightServerHostDetailsMessage));
            }

            // server port must be an integer if provided
            if (!string.IsNullOrWhiteSpace(this.ServerPort))
            {
                // The port is optional, and it is checked only when it holds more than whitespace.
                this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyPortIsInteger(this.ServerPort));
            }

            // server protocol must be cfapi or syslog - default is cfapi
            if (!string.Equals("syslog", this.ServerProtocol, StringComparison.Ordinal) && !string.Equals("cfapi", this.ServerProtocol, StringComparison.Ordinal))
            {
                this.ValidationOutput.Add(new ValidationResult(ValidationStatusCode.InvalidParameterFormat, CommonStrings.LogInsightProtocolParameterInvalidMessage.FormatString(this.ServerProtocol, "SERVER_PROTOCOL")));
            }

            // verify user credentials
            if (!string.IsNullOrWhiteSpace(this.ServiceUserName) || !string.IsNullOrWhiteSpace(this.ServicePassword))
            {
                IntPtr logOnHandle;
                ValidationResult userValidation = UserValidationHelper.VerifyServiceUserCredentials(this.ServiceUserName, this.ServicePassword, out logOnHandle);
                this.ValidationOutput.Add(userValidation);
                if (userValidation.IsSuccessful)
                {
                    // DenyServiceLogOnRight
                    ValidationResult policyUserRightsValidation = UserValidationHelper.VerifyUserPolicyRights(CommandConstants.DenyServiceLogOnRight, this.ServiceUserName, this.ServicePassword);
                    // A successful result here means the account holds the deny-service-logon
                    // right, and that is reported as a failure.
                    if (policyUserRightsValidation.IsSuccessful)
                    {
                        this.ValidationOutput.Add(new ValidationResult(
                            ValidationStatusCode.MissingPolicyRights,
                            CommonStrings.ServiceLogOnRightDeniedMessage.FormatString(this.ServiceUserName)));
                    }
                }
            }
        }
    }
}
