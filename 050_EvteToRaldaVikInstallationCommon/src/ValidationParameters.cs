namespace EvteTo.RaldaVik.Installation.Common
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using Microsoft.Win32;
    using EvteTo.RaldaVik.Utilities;

    #endregion

    /// <summary>
    /// This class represents a validations list and an RaldaVik web address.
    /// </summary>
    public class ValidationParameters : RaldaVikCommandParameters
    {
        /// <summary>
        /// Gets or sets the name of the validation list.
        /// </summary>
        /// <value>The name of the validation list.</value>
        public string ValidationsList { get; set; }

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
        /// Gets or sets the web address of the RaldaVik Web Server
        /// </summary>
        /// <value>The web address</value>
        public string RaldaVikWebAddress { get; set; }

        /// <summary>
        /// Execute parameter validation
        /// This is the method called from the Execute(parameters) method of Utilities.Command.
        /// Each concrete parameters class should implement this method.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // Split the input using a list of delimiters.
            IList<string> validations = this.ValidationsList.SplitDistinct(new string[] { ",", ";", " " });

            // Verify that each of the input items is a correct validation name... If so - use that validation. If not add an error message and skip it...
            foreach (string item in validations)
            {
                // Items that are not names of ValidationType are reported and skipped; the rest
                // still run.
                ValidationResult result = ParameterValidationHelper.VerifyEnumValue(typeof(ValidationType), item);
                if (result.IsSuccessful)
                {
                    // Parsed ignoring case, so the case accepted here must match what
                    // VerifyEnumValue allows.
                    ValidationType validationType = (ValidationType)Enum.Parse(typeof(ValidationType), item, true);

                    // Names with no case here pass the name check but run nothing.
                    switch (validationType)
                    {
                        case ValidationType.ServiceUserCredentials:
                            // Duplicates are removed by SplitDistinct, but listing both user
                            // validations runs the required and credential checks twice.
                            this.VerifyServiceUser(false);
                            break;

                        case ValidationType.ServiceUserAdministrator:
                            this.VerifyServiceUser(true);
                            break;

                        case ValidationType.RaldaVikWebAddress:
                            this.VerifyRaldaVikWebAddress();
                            break;
                    }
                }
                else
                {
                    this.ValidationOutput.Add(result);
                }
            }
        }

        /// <summary>
        /// Verifies the service user and his credentials and validates if he is an administrator (optional).
        /// </summary>
        /// <param name="checkAdministratorRole">if set to <c>true</c> [check administrator role].</param>
        protected void VerifyServiceUser(bool checkAdministratorRole)
        {
            // Verify service user
            ValidationResult serviceUserResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUser), this.ServiceUser);
            this.ValidationOutput.Add(serviceUserResult);
            ValidationResult serviceUserPasswordResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUserPassword), this.ServiceUserPassword);
            this.ValidationOutput.Add(serviceUserPasswordResult);

            if (serviceUserResult.IsSuccessful && serviceUserPasswordResult.IsSuccessful)
            {
                // Set to zero so the pointer has a known value when the credential call leaves it
                // unset.
                IntPtr passwordPtr = IntPtr.Zero;
                ValidationResult credentialsResult = UserValidationHelper.VerifyServiceUserCredentials(this.ServiceUser, this.ServiceUserPassword, out passwordPtr);
                this.ValidationOutput.Add(credentialsResult);
                // Administrator role is only checked after a successful logon, using the pointer
                // produced by that logon.
                if (checkAdministratorRole && credentialsResult.IsSuccessful)
                {
                    this.ValidationOutput.Add(UserValidationHelper.VerifyUserIsAdministrator(passwordPtr, this.ServiceUser, CommonStrings.RepositoryUserRequirement));
                }
            }
        }

        /// <summary>
        /// Verifies the RaldaVik Web address.
        /// </summary>
        protected void VerifyRaldaVikWebAddress()
        {
            ValidationResult raldavikWebAddressResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.RaldaVikWebAddress), this.RaldaVikWebAddress);
            this.ValidationOutput.Add(raldavikWebAddressResult);
            if (raldavikWebAddressResult.IsSuccessful)
            {
                // Only name resolution is checked; no connection is made.
                this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyHostNameCanBeResolved(this.RaldaVikWebAddress, CommonStrings.WebHostDetailsMessage));
            }
        }
    }
}
