/*
 * Wraps IIS and network prerequisite checks in ValidationResult values for the installer's
 * parameter validation. Each Verify method returns ValidationResult.Success when its check passes
 * and otherwise a new result pairing a ValidationStatusCode with a CommonStrings message formatted
 * with the checked name. The authentication, impersonation and session-state checks go through
 * IisServerCheckHelper and the private Verify helper, while the site, application, pool and port
 * checks open their own ServerManager, read the IIS configuration and dispose it before returning.
 * The methods share no state and can be called in any order.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net.NetworkInformation;
    using EvteTo.RaldaVik.Utilities;
    using Microsoft.Web.Administration;

    /// <summary>
    /// Turns the IIS prerequisite checks into validation results for the install parameters.
    /// </summary>
    public static class InternetInformationServiceValidationHelper
    {
        public static ValidationResult VerifyIis7IsInstalled()
        {
            return IisServerCheckHelper.IsIis7Installed()
                ? ValidationResult.Success
                : new ValidationResult(ValidationStatusCode.NoIisInstalled, CommonStrings.IisNotEnabled);
        }

        public static ValidationResult VerifyWebsite(string websiteName)
        {
            // The using block disposes the ServerManager on every path, including when the lookup
            // throws.
            using (var iisManager = new ServerManager())
            {
                // A null entry for the name is taken as a missing site and gives
                // WebsiteDoesNotExist.
                return iisManager.Sites[websiteName] != null
                    ? ValidationResult.Success
                    : new ValidationResult(ValidationStatusCode.WebsiteDoesNotExist, CommonStrings.SelectedWebsiteDoesNotExistMessage.FormatString(websiteName));
            }
        }

        public static ValidationResult VerifyAnonymousAuthenticationIsDisabled(string websiteName)
        {
            return Verify(IisServerCheckHelper.IsAnonymousAuthenticationDisabled(websiteName), ValidationStatusCode.AnonymousAuthenticationEnabled, CommonStrings.AnonymousAuthenticationEnabledMessage, websiteName);
        }

        public static ValidationResult VerifyWindowsAuthenticationIsEnabled(string websiteName)
        {
            return Verify(IisServerCheckHelper.IsWindowsAuthenticationEnabled(websiteName), ValidationStatusCode.WindowsAuthenticationDisabled, CommonStrings.WindowsAuthenticationDisabledMessage, websiteName);
        }

        public static ValidationResult VerifyWindowsAuthenticationExtendedProtectionIsDisabled(string websiteName)
        {
            return Verify(IisServerCheckHelper.IsWindowsAuthenticationExtendedProtectionDisabled(websiteName), ValidationStatusCode.WindowsAuthenticationExtendedProtectionEnabled, CommonStrings.WindowsAuthenticationExtendedProtectionEnabledMessage, websiteName);
        }

        public static ValidationResult VerifyWindowsAuthenticationKernelModeIsEnabled(string websiteName)
        {
            return Verify(IisServerCheckHelper.IsWindowsAuthenticationKernelModeEnabled(websiteName), ValidationStatusCode.WindowsAuthenticationKernelModeDisabled, CommonStrings.WindowsAuthenticationKernelModeDisabledMessage, websiteName);
        }

        public static ValidationResult VerifyWindowsAuthenticationNtlmProviderIsEnabled(string websiteName)
        {
            return Verify(IisServerCheckHelper.IsWindowsAuthenticationNtlmProviderEnabled(websiteName), ValidationStatusCode.WindowsAuthenticationNtlmProviderDisabled, CommonStrings.WindowsAuthenticationNtlmProviderDisabledMessage, websiteName);
        }

        public static ValidationResult VerifyWindowsAuthenticationNegotiateProviderIsEnabled(string websiteName)
        {
            return Verify(IisServerCheckHelper.IsWindowsAuthenticationNegotiateProviderEnabled(websiteName), ValidationStatusCode.WindowsAuthenticationNegotiateProviderDisabled, CommonStrings.WindowsAuthenticationNegotiateProviderDisabledMessage, websiteName);
        }

        public static ValidationResult VerifyAspNetImpersonationIsDisabled(string websiteName)
        {
            // The helper reports whether impersonation is enabled, so its result is negated: a
            // true condition means impersonation is off and the check passes.
            return Verify(!IisServerCheckHelper.IsIisAspNetImpersonationEnabled(websiteName), ValidationStatusCode.AspNetImpersonationEnabled, CommonStrings.AspNetImpersonationEnabledMessage, websiteName);
        }

        public static ValidationResult VerifySessionStateIsConfigured(string websiteName)
        {
            return Verify(IisServerCheckHelper.IsIisSessionStateConfigured(websiteName), ValidationStatusCode.IisSessionStateNotConfigured, CommonStrings.IisSessionStateNotConfiguredMessage, websiteName);
        }

        /// <summary>
        /// Succeeds when the website has no virtual application of that name yet.
        /// </summary>
        public static ValidationResult VerifyVirtualApplicationExistence(string websiteName, string virtualApplication)
        {
            using (var iisManager = new ServerManager())
            {
                var site = iisManager.Sites[websiteName];
                // Application paths begin with a slash, so a bare name is prefixed: "vcac" and
                // "/vcac" both look for "/vcac".
                string path = virtualApplication.StartsWith("/", StringComparison.Ordinal) ? virtualApplication : "/" + virtualApplication;
                // Paths match case-insensitively, so "/VCAC" counts as existing when the site has
                // "/vcac"; when the site itself is missing, exists is false and the result is
                // Success.
                bool exists = site != null && site.Applications.Any(application => string.Equals(application.Path, path, StringComparison.OrdinalIgnoreCase));
                return exists
                    ? new ValidationResult(ValidationStatusCode.WebApplicationAlreadyExists, CommonStrings.VirtualApplicationAlreadyExists.FormatString(websiteName, virtualApplication))
                    : ValidationResult.Success;
            }
        }

        /// <summary>
        /// Succeeds when no application pool of that name exists yet.
        /// </summary>
        public static ValidationResult VerifyApplicationPoolExistence(string applicationPool)
        {
            using (var iisManager = new ServerManager())
            {
                // Pool names match case-insensitively, so a pool "MyPool" makes "mypool" fail with
                // ApplicationPoolAlreadyExists.
                bool exists = iisManager.ApplicationPools.Any(pool => string.Equals(pool.Name, applicationPool, StringComparison.OrdinalIgnoreCase));
                return exists
                    ? new ValidationResult(ValidationStatusCode.ApplicationPoolAlreadyExists, CommonStrings.ApplicationPoolAlreadyExists.FormatString(applicationPool))
                    : ValidationResult.Success;
            }
        }

        public static ValidationResult VerifyPortIsInteger(string port)
        {
            int value;
            // NumberStyles.None accepts digits only, so "443" passes while " 443", "+443" and
            // "4,43" fail, as do values above Int32.MaxValue. There is no port range check, so "0"
            // and "99999" pass.
            return int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out value)
                ? ValidationResult.Success
                : new ValidationResult(ValidationStatusCode.PortInvalidInteger, CommonStrings.SelectedPortInvalidInteger.FormatString(port));
        }

        /// <summary>
        /// A port bound by an IIS website can take the binding; a port that something else listens
        /// on cannot.
        /// </summary>
        public static ValidationResult VerifyPortForBinding(int port)
        {
            using (var iisManager = new ServerManager())
            {
                // A binding on that port in any IIS site counts, whatever its IP address or host
                // name; bindings whose EndPoint is null are skipped.
                bool boundInIis = iisManager.Sites.SelectMany(site => site.Bindings).Any(binding => binding.EndPoint != null && binding.EndPoint.Port == port);
                if (boundInIis)
                {
                    // Returns before the listener check, because a port IIS already serves can
                    // also appear among the active TCP listeners and would otherwise be reported
                    // as in use.
                    return ValidationResult.Success;
                }
            }

            // Only listening sockets count, on any local address. For example, port 8443 not bound
            // in IIS but held by another service gives TcpPortInUse, while a port with only
            // outgoing connections passes.
            bool listening = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(endPoint => endPoint.Port == port);
            return listening
                ? new ValidationResult(ValidationStatusCode.TcpPortInUse, CommonStrings.TcpPortInUse.FormatString(port))
                : ValidationResult.Success;
        }

        /// <summary>
        /// The message is formatted with the website name only when the condition fails; a passing
        /// check returns ValidationResult.Success.
        /// </summary>
        private static ValidationResult Verify(bool condition, ValidationStatusCode failureCode, string failureMessage, string websiteName)
        {
            return condition ? ValidationResult.Success : new ValidationResult(failureCode, failureMessage.FormatString(websiteName));
        }
    }
}
