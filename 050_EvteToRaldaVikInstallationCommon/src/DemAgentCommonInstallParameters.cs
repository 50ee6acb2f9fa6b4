namespace EvteTo.RaldaVik.Installation.Common
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using EvteTo.RaldaVik.Utilities;

    #endregion

    /// <summary>
    /// This class represents an install parameters for DEM_Agent depending on the components to be installed.
    /// </summary>
    public class DemAgentCommonInstallParameters : InstallParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemAgentCommonInstallParameters"/> class.
        /// </summary>
        public DemAgentCommonInstallParameters()
        {
            // Keys are the candidate instance names that SetInstanceName picks from; nothing is
            // added here, so derived classes must fill it before that call or it returns null.
            this.InstanceNameValues = new Dictionary<string, string>();
            // Default port for the Manager Service endpoint; it also feeds the URL built in
            // ValidateVmpsEndpointWithRetryAsync, so an empty value fails the required check.
            this.HttpsPort = "443";
        }

        /// <summary>
        /// Gets or sets the name of the instance.
        /// </summary>
        /// <value>The name of the instance.</value>
        public string InstanceName { get; set; }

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
        /// Gets or sets the name of the RaldaVik Web Address.
        /// </summary>
        /// <value>The name of the RaldaVik Web Server</value>
        public string RaldaVikWebAddress { get; set; }

        /// <summary>
        /// Gets or sets the address of the Manager Service.
        /// </summary>
        /// <value>The RaldaVik Manager Service address.</value>
        public string ManagerServiceAddress { get; set; }

        /// <summary>
        /// Gets or sets the https port of the Manager Service.
        /// </summary>
        /// <value>The https port number.</value>
        public string HttpsPort { get; set; }

        /// <summary>
        /// Gets the instance name values.
        /// </summary>
        /// <value>The instance name values.</value>
        protected Dictionary<string, string> InstanceNameValues { get; private set; }

        /// <summary>
        /// Execute parameter validation
        /// This is the method called from the Execute(parameters) method of Utilities.Command.
        /// Each concrete parameters class should implement this method.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // Base checks run first so their results come ahead of this class's in
            // ValidationOutput.
            base.ExecuteValidation();

            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.InstanceName), this.InstanceName));
            // Combines the installer folder with the instance name to bound the final path length;
            // this runs even when InstanceName failed the required check above.
            this.ValidationOutput.Add(CommonParameterValidations.VerifyPathLength(Path.Combine(this.InstallerFolder, this.InstanceName ?? string.Empty), CommandConstants.PathMaxLength));

            ValidationResult serviceUserResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUser), this.ServiceUser);
            this.ValidationOutput.Add(serviceUserResult);

            ValidationResult serviceUserPasswordResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUserPassword), this.ServiceUserPassword);
            this.ValidationOutput.Add(serviceUserPasswordResult);

            // Credentials are only checked once both user and password are present, so a missing
            // value yields one required error rather than a second logon failure.
            if (serviceUserResult.IsSuccessful && serviceUserPasswordResult.IsSuccessful)
            {
                IntPtr passwordPtr;
                ValidationResult credentialsResult = UserValidationHelper.VerifyServiceUserCredentials(this.ServiceUser, this.ServiceUserPassword, out passwordPtr);

                this.ValidationOutput.Add(credentialsResult);
            }

            ValidationResult raldavikWebAddressResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.RaldaVikWebAddress), this.RaldaVikWebAddress);
            this.ValidationOutput.Add(raldavikWebAddressResult);

            // In validation mode only name resolution is checked; no connection is attempted to
            // the web address here.
            if (raldavikWebAddressResult.IsSuccessful && this.ValidationMode)
            {
                this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyHostNameCanBeResolved(this.RaldaVikWebAddress, CommonStrings.RepositoryHostDetailsMessage));
            }

            ValidationResult managerServiceResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ManagerServiceAddress), this.ManagerServiceAddress);
            this.ValidationOutput.Add(managerServiceResult);

            // Validation mode resolves the host name only; otherwise a live secure connection is
            // tried with retries.
            if (managerServiceResult.IsSuccessful)
            {
                if (this.ValidationMode)
                {
                    this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyHostNameCanBeResolved(this.ManagerServiceAddress, CommonStrings.ManagerServiceHostDetailsMessage));
                }
                else
                {
                    // Blocks synchronously on the async check so its result is in ValidationOutput
                    // before the port checks run.
                    ValidateVmpsEndpointWithRetryAsync(CommandConstants.ManagerServiceEndpointCallMaxRetryCount, CommandConstants.ManagerServiceEndpointCallRetryIntervalInSeconds).Wait();
                }
            }

            ValidationResult httpsPortResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.HttpsPort), this.HttpsPort);
            this.ValidationOutput.Add(httpsPortResult);

            if (httpsPortResult.IsSuccessful)
            {
                // The integer check only runs on a present value, so an empty port reports a
                // single required error.
                this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyPortIsInteger(this.HttpsPort));
            }
        }

        /// <summary>
        /// Sets the name of the instance.
        /// </summary>
        /// <param name="registryPath">The registry path.</param>
        /// <returns>The name of the instance.</returns>
        protected string SetInstanceName(string registryPath)
        {
            // Instance keys already recorded under the given registry path count as taken.
            Collection<string> installedItems = InstallationHelper.GetInstalledDemAgentInstanceKeys(registryPath);

            // Except keeps the order of InstanceNameValues.Keys and drops duplicates, so the first
            // free name in that order wins.
            IEnumerable<string> availableInstanceNames = this.InstanceNameValues.Keys.Except(installedItems);

            // Returns null when every candidate name is already installed.
            return availableInstanceNames.FirstOrDefault();
        }

        /// <summary>
        /// Validates endpoint connection with retry
        /// </summary>
        /// <param name="maxRetries">Number of retries after which to exit</param>
        /// <param name="retryIntervalInSeconds">Interval to retry after</param>
        /// <returns>A task that completes when the endpoint test is done.</returns>
        private async Task ValidateVmpsEndpointWithRetryAsync(int maxRetries, int retryIntervalInSeconds) 
        {
            // Endpoint built from address and port; if HttpsPort is not an integer this still
            // runs, since the port check comes later.
            var endpoint = CommandConstants.ManagerServiceUrlTemplate.FormatString(this.ManagerServiceAddress, this.HttpsPort);

            // Starts as success so that maxRetries of zero or less makes the loop do nothing and a
            // success is recorded.
            ValidationResult remoteTest = ValidationResult.Success;

            for (var attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    remoteTest = ConnectivityValidationHelper.VerifyConnectionIsTrusted(endpoint);

                    // Only a failed trust verification is retried; success or any other
                    // failure ends the loop at once.
                    if (remoteTest.StatusCode != ValidationStatusCode.TrustVerificationFailed)
                    {
                        break;
                    }
                }
                catch (Exception ex) when (ex is AggregateException || ex is HttpRequestException || ex is WebException)
                {
                    // Network exceptions are swallowed until the last attempt, then rethrown;
                    // through Wait() the caller sees them wrapped in an AggregateException.
                    if (attempt >= maxRetries)
                    {
                        throw;
                    }
                }

                // If any cert error or network-related errors are found, retry
                await Task.Delay(retryIntervalInSeconds * 1000);
            }

            // After the last failed attempt the delay still runs once before this point; a failure
            // keeps its status code but gets the Manager Service message wrapped around it.
            ValidationResult interpretedRemoteTest = remoteTest.IsSuccessful
                ? remoteTest
                : new ValidationResult(remoteTest.StatusCode, CommonStrings.ManagerServiceEndpointConnectivityValidationFailedMessage.FormatString(remoteTest.Message), remoteTest.TechnicalInformation);

            this.ValidationOutput.Add(interpretedRemoteTest);
        }
    }
}
