/*
 * Adds web-service install settings and checks on top of the database validation it inherits.
 * ExecuteValidation forces an existing database outside validation mode and runs the database
 * checks. It then checks the web and VRA addresses, the SSL certificate and the security
 * passphrase. Two further protected checks run only when called. VerifyIisState inspects the local
 * IIS site, its authentication settings, its applications and pools, and the HTTPS port.
 * VerifyServiceUser checks the service account and its database access. VerifyServiceUser's
 * database checks need ConnectionString, which only the inherited ExecuteValidation sets, so they
 * run only after ExecuteValidation has reached the connection step.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Security.Principal;
    using EvteTo.RaldaVik.Utilities;
    
    public class WebServiceCommonInstallParameters : DatabaseConnectionInstallParameters
    {
        /// <summary>
        /// VerifyIisState expects these virtual applications under WebsiteName and these
        /// application pools; each name is checked separately, so every missing one is reported.
        /// </summary>
        private static string[] virtualApplications = new[] { "vcac", "Repository", "WAPI" };

        private static string[] applicationPools = new[] { "vCACAppPool", "RepositoryAppPool", "WapiAppPool" };

        public WebServiceCommonInstallParameters()
        {
            // The defaults point at IIS's standard site on the standard HTTPS port. The empty
            // thumbprint means ExecuteValidation skips the certificate check.
            this.WebsiteName = "Default Web Site";
            this.HttpsPort = "443";
            this.SslCertificateThumbprint = string.Empty;
        }

        public string WebsiteName { get; set; }

        public string HttpsPort { get; set; }

        public string ServiceUser { get; set; }

        public string ServiceUserPassword { get; set; }

        public string RaldaVikWebAddress { get; set; }

        public string SslCertificateThumbprint { get; set; }

        public string SecurityPassphrase { get; set; }

        public string VraAddress { get; set; }

#pragma warning disable 618

        protected override void ExecuteValidation()
        {
            // This is set before base.ExecuteValidation reads it. Outside validation mode, the
            // connection therefore opens the named database, and a missing database is reported
            // rather than treated as one to create.
            if (!this.ValidationMode)
            {
                this.UseExistingDatabase = true;
            }

            base.ExecuteValidation();

            ValidationResult VerifyRaldaVikWebServiceAddress = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.RaldaVikWebAddress), this.RaldaVikWebAddress);
            this.ValidationOutput.Add(VerifyRaldaVikWebServiceAddress);

            ValidationResult VerifyVraAddress = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.VraAddress), this.VraAddress);
            this.ValidationOutput.Add(VerifyVraAddress);

            // In validation mode the addresses only need to resolve. Otherwise only the SSL
            // certificate is checked, and only when a thumbprint was given.
            if (this.ValidationMode)
            {
                if (VerifyRaldaVikWebServiceAddress.IsSuccessful)
                {
                    this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyHostNameCanBeResolved(this.RaldaVikWebAddress, CommonStrings.WebHostDetailsMessage));
                }

                if (VerifyVraAddress.IsSuccessful)
                {
                    this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyHostNameCanBeResolved(VraAddress, CommonStrings.VirtualApplianceHostDetailsMessage));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.SslCertificateThumbprint))
                {
                    this.ValidationOutput.Add(CertificateValidationHelper.VerifyCertificateIsInstalled(this.SslCertificateThumbprint));
                }
            }

            // The passphrase is required in both modes.
            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.SecurityPassphrase), this.SecurityPassphrase));
        }

        /// <summary>
        /// Checks the local IIS setup. isWebsiteComponent decides two things: whether a missing IIS
        /// is reported as a failure, and whether the applications, pools and port are still checked
        /// when a bundle is found. When IIS is missing, the site checks are skipped, and the port
        /// is only checked for being an integer and for having no certificate bound to it.
        /// </summary>
        protected void VerifyIisState(bool isWebsiteComponent)
        {
            ValidationResult verifyHttpsPortProvided = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.HttpsPort), this.HttpsPort);
            this.ValidationOutput.Add(verifyHttpsPortProvided);

            // This always runs, because both branches below depend on it even when its result is
            // not reported.
            ValidationResult verifyIis7IsInstalled = InternetInformationServiceValidationHelper.VerifyIis7IsInstalled();

            // we only verify that IIS is installed if this is a Website component.
            if (isWebsiteComponent)
            {
                this.ValidationOutput.Add(verifyIis7IsInstalled);
            }

            if (verifyIis7IsInstalled.IsSuccessful)
            {
                ValidationResult verifyWebsiteIsValid = InternetInformationServiceValidationHelper.VerifyWebsite(this.WebsiteName);
                this.ValidationOutput.Add(verifyWebsiteIsValid);
                if (verifyWebsiteIsValid.IsSuccessful)
                {
                    this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyAnonymousAuthenticationIsDisabled(this.WebsiteName));

                    var verifyIisWindowsAuthenticationIsEnabled = InternetInformationServiceValidationHelper.VerifyWindowsAuthenticationIsEnabled(this.WebsiteName);
                    this.ValidationOutput.Add(verifyIisWindowsAuthenticationIsEnabled);
                    // The finer Windows authentication settings are checked only once Windows
                    // authentication itself is enabled.
                    if (verifyIisWindowsAuthenticationIsEnabled.IsSuccessful)
                    {
                        this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyWindowsAuthenticationExtendedProtectionIsDisabled(this.WebsiteName));
                        this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyWindowsAuthenticationKernelModeIsEnabled(this.WebsiteName));
                        this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyWindowsAuthenticationNtlmProviderIsEnabled(this.WebsiteName));
                        this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyWindowsAuthenticationNegotiateProviderIsEnabled(this.WebsiteName));
                    }

                    this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyAspNetImpersonationIsDisabled(this.WebsiteName));
                    this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifySessionStateIsConfigured(this.WebsiteName));

                    bool isBundle = InstallationHelper.IsComponentDeployed("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\Website");

                    // Don't fail validation if this is the management service and we found a bundle
                    bool validateServers = isWebsiteComponent || !isBundle;

                    // validateServers is false only for a non-website component when the Website
                    // key is present. A website component is always checked, a non-website
                    // component without the key is checked, and a non-website component with the
                    // key is skipped.
                    if (validateServers)
                    {
                        foreach (var virtualApplication in virtualApplications)
                        {
                            this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyVirtualApplicationExistence(this.WebsiteName, virtualApplication));
                        }

                        foreach (var applicationPool in applicationPools)
                        {
                            this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyApplicationPoolExistence(applicationPool));
                        }

                        if (verifyHttpsPortProvided.IsSuccessful)
                        {
                            ValidationResult verifyPortIsInteger = InternetInformationServiceValidationHelper.VerifyPortIsInteger(this.HttpsPort);
                            this.ValidationOutput.Add(verifyPortIsInteger);
                            if (verifyPortIsInteger.IsSuccessful)
                            {
                                // The port binding check is skipped when the ManagerService key is
                                // present.
                                if (!InstallationHelper.IsComponentDeployed("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\ManagerService"))
                                {
                                    // Parsing with the current culture happens only after
                                    // VerifyPortIsInteger has succeeded on the same string.
                                    this.ValidationOutput.Add(InternetInformationServiceValidationHelper.VerifyPortForBinding(int.Parse(this.HttpsPort, System.Globalization.CultureInfo.CurrentCulture)));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (verifyHttpsPortProvided.IsSuccessful)
                {
                    ValidationResult verifyPortIsInteger = InternetInformationServiceValidationHelper.VerifyPortIsInteger(this.HttpsPort);
                    this.ValidationOutput.Add(verifyPortIsInteger);
                    if (verifyPortIsInteger.IsSuccessful)
                    {
                        this.ValidationOutput.Add(CertificateValidationHelper.VerifyCertificateIsNotBoundToPort(this.HttpsPort));
                    }
                }
            }
        }

#pragma warning restore 618 

        /// <summary>
        /// Checks the service account. isRepositoryUser adds a check that the account is an
        /// administrator. The logon token returned by the credential check is reused for the
        /// administrator and database access checks.
        /// </summary>
        protected void VerifyServiceUser(bool isRepositoryUser)
        {
#pragma warning disable 618
            ValidationResult verifyServiceUserIsProvided = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUser), this.ServiceUser);
            this.ValidationOutput.Add(verifyServiceUserIsProvided);

            ValidationResult verifyServicePasswordIsProvided = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.ServiceUserPassword), this.ServiceUserPassword);
            this.ValidationOutput.Add(verifyServicePasswordIsProvided);
            if (verifyServiceUserIsProvided.IsSuccessful && verifyServicePasswordIsProvided.IsSuccessful)
            {
                IntPtr userLogonToken = IntPtr.Zero;
                ValidationResult verifyServiceCredentialIsCorrect = UserValidationHelper.VerifyServiceUserCredentials(this.ServiceUser, this.ServiceUserPassword, out userLogonToken);
                this.ValidationOutput.Add(verifyServiceCredentialIsCorrect);
                if (verifyServiceCredentialIsCorrect.IsSuccessful)
                {
                    if (isRepositoryUser)
                    {
                        this.ValidationOutput.Add(UserValidationHelper.VerifyUserIsAdministrator(userLogonToken, this.ServiceUser, CommonStrings.RepositoryUserRequirement));
                    }

                    // The service user can't be validated if SQL Scripting user is not a member of the sysadmin group or the credentials are invalid
                    if (!string.IsNullOrEmpty(this.ConnectionString) && !this.ValidationOutput.ContainsStatusCode(Utilities.ValidationStatusCode.DatabaseUserNotSystemAdministrator))
                    {
                        // Database access is tested as the service account, through its logon
                        // token and the connection string built during ExecuteValidation.
                        var databaseAccessValidation = UserValidationHelper.VerifyServiceUserHasDatabaseAccess(this.ConnectionString, userLogonToken);
                        this.ValidationOutput.Add(databaseAccessValidation);

                        // Ownership is checked only when the database is an existing one and the
                        // access check passed.
                        if (databaseAccessValidation.IsSuccessful && this.UseExistingDatabase)
                        {
                            // The owner check is for the login that the connection string uses,
                            // not for ServiceUser: the Windows account this code runs as under
                            // Windows authentication, otherwise SqlUser.
                            var serviceUser = this.UseWindowsAuthentication ? WindowsIdentity.GetCurrent().Name : this.SqlUser;
                            this.ValidationOutput.Add(SqlValidationHelper.IsDatabaseOwner(this.ConnectionString, this.DatabaseName, serviceUser));
                        }
                    }
                }
            }
#pragma warning restore 618
        }
    }
}
