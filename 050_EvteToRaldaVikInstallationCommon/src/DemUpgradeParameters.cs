namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Net;
    using System.Security.Principal;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// This class represents upgrade parameters for workers.
    /// </summary>
    public abstract class WorkerUpgradeParameters : DemAgentCommonInstallParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerUpgradeParameters"/> class.
        /// </summary>
        protected WorkerUpgradeParameters()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the optional parameters were provided.
        /// </summary>
        /// <value>Optional parameters provided or not.</value>
        public bool OptionalParametersProvided { get; set; }
    }

    /// <summary>
    /// This class represents upgrade parameters for DEM.
    /// </summary>
    public class DemUpgradeParameters : WorkerUpgradeParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemUpgradeParameters"/> class.
        /// </summary>
        public DemUpgradeParameters()
        {
            // Stays false until ExecuteValidation sees at least one optional value supplied.
            this.OptionalParametersProvided = false;
        }

        /// <summary>
        /// Gets or sets the name of the Web User.
        /// </summary>
        /// <value>The name of the Web User</value>
        public string WebUserName { get; set; }

        /// <summary>
        /// Gets or sets the password of the Web User.
        /// </summary>
        /// <value>The password of the Web User</value>
        public string WebUserPassword { get; set; }

        /// <summary>
        /// Execute parameter validation
        /// This is the method called from the Execute(parameters) method of Utilities.Command.
        /// Each concrete parameters class should implement this method.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // The service user is an optional parameter that must be specified only if another user is desired.
            ValidationResult serviceUserResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUser), this.ServiceUser);
            // These results are computed but only reported when some optional value was given, so
            // an upgrade with none supplied adds no required errors.
            ValidationResult serviceUserPasswordResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUserPassword), this.ServiceUserPassword);

            ValidationResult webUserResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.WebUserName), this.WebUserName);
            ValidationResult webUserPasswordResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.WebUserPassword), this.WebUserPassword);

            ValidationResult raldavikWebAddressResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.RaldaVikWebAddress), this.RaldaVikWebAddress);
            ValidationResult httpsPortResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.HttpsPort), this.HttpsPort);

            // Any single supplied value makes the whole set mandatory; the port is reported but,
            // since it has a default, does not by itself trigger this.
            if (serviceUserResult.IsSuccessful || serviceUserPasswordResult.IsSuccessful || webUserResult.IsSuccessful || webUserPasswordResult.IsSuccessful || raldavikWebAddressResult.IsSuccessful)
            {
                this.OptionalParametersProvided = true;

                this.ValidationOutput.Add(serviceUserResult);
                this.ValidationOutput.Add(serviceUserPasswordResult);

                this.ValidationOutput.Add(webUserResult);
                this.ValidationOutput.Add(webUserPasswordResult);

                this.ValidationOutput.Add(raldavikWebAddressResult);
                this.ValidationOutput.Add(httpsPortResult);
            }

            // Runs regardless of the block above, but both values being present already implies
            // that block ran.
            if (serviceUserResult.IsSuccessful && serviceUserPasswordResult.IsSuccessful)
            {
                IntPtr passwordPtr;
                ValidationResult credentialsResult = UserValidationHelper.VerifyServiceUserCredentials(this.ServiceUser, this.ServiceUserPassword, out passwordPtr);
                this.ValidationOutput.Add(credentialsResult);
            }

            // The repository is only contacted outside validation mode and only when address, web
            // credentials and port are all present.
            if (raldavikWebAddressResult.IsSuccessful && webUserResult.IsSuccessful && webUserPasswordResult.IsSuccessful && httpsPortResult.IsSuccessful && !this.ValidationMode)
            {
                string repositoryUrl = CommandConstants.ModelManagerWebServiceUrlTemplate.FormatString(this.RaldaVikWebAddress, this.HttpsPort);
                CredentialCache credentials = CommonParameterValidations.BuildCredentials(repositoryUrl, this.WebUserName, this.WebUserPassword);
                ValidationResult remoteTest = ConnectivityValidationHelper.VerifyConnectionIsTrusted(repositoryUrl, null, credentials);
                // A failure keeps the original status code and technical details with a
                // repository-specific message.
                ValidationResult interpretedRemoteTest = remoteTest.IsSuccessful ? 
                        remoteTest 
                        : new ValidationResult(remoteTest.StatusCode, CommonStrings.RepositoryConnectivityValidationFailedMessage.FormatString(remoteTest.Message), remoteTest.TechnicalInformation);
                this.ValidationOutput.Add(interpretedRemoteTest);
            }

            // The reboot check runs for every upgrade, whether or not optional values were given.
            if (CommonUtilityHelper.CheckIfRebootIsPending()) 
            {
                this.ValidationOutput.Add(new ValidationResult(ValidationStatusCode.RebootPending, CommonStrings.RebootIsPendingMessage));
            }
        }
    }
}
