namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.ServiceProcess;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// This class represents upgrade parameters for agents.
    /// </summary>
    public class AgentUpgradeParameters : WorkerUpgradeParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AgentUpgradeParameters"/> class.
        /// </summary>
        public AgentUpgradeParameters()
        {
            // Set true by ExecuteValidation only when a service user or password is supplied.
            this.OptionalParametersProvided = false;
        }

        /// <summary>
        /// Execute parameter validation
        /// This is the method called from the Execute(parameters) method of Utilities.Command.
        /// Each concrete parameters class should implement this method.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // The service user is an optional parameter that must be specified only if another user is desired.
            ValidationResult serviceUserResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUser), this.ServiceUser);
            ValidationResult serviceUserPasswordResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUserPassword), this.ServiceUserPassword);

            // Either value present makes both required; with neither, no user results are added at
            // all.
            if (serviceUserResult.IsSuccessful || serviceUserPasswordResult.IsSuccessful)
            {
                this.OptionalParametersProvided = true;

                this.ValidationOutput.Add(serviceUserResult);
                this.ValidationOutput.Add(serviceUserPasswordResult);
            }

            if (serviceUserResult.IsSuccessful && serviceUserPasswordResult.IsSuccessful)
            {
                IntPtr passwordPtr;
                ValidationResult credentialsResult = UserValidationHelper.VerifyServiceUserCredentials(this.ServiceUser, this.ServiceUserPassword, out passwordPtr);
                this.ValidationOutput.Add(credentialsResult);
            }

            // Reported for every agent upgrade regardless of the user checks.
            if (CommonUtilityHelper.CheckIfRebootIsPending()) 
            {
                this.ValidationOutput.Add(new ValidationResult(ValidationStatusCode.RebootPending, CommonStrings.RebootIsPendingMessage));
            }
        }
    }
}
