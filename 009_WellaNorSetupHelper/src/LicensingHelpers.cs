using System;
using System.Globalization;
using WellaNor.Core.Licensing;
using WellaNor.Core.Licensing.Entity;
using WellaNor.Core.Licensing.Exceptions;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Setup.Logger;

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// Helper class for licensing,
    /// </summary>
    public static class LicensingHelpers
    {
        /// <summary>
        /// Validate that a serial number is a real
        /// number that can be used to check for site licensing.
        /// </summary>
        /// <param name="serialNumber">The serial number to validate.</param>
        /// <returns>True if valid, false if not valid,</returns>
        public static bool ValidateLicense(string serialNumber)
        {
            // Any other exception type from the lookup is not caught here and propagates to the
            // caller.
            var api = new UnmanagedCLicenseApi();
            LookupResponse response=null;

            try
            {
                response = api.LookupSerialNumber(serialNumber);
            }
            catch (LicenseApiException)
            {
                return false;
            }
            catch (LicenseInvalidException)
            {
                return false;
            }
            catch (LicenseNotFoundException)
            {

                return false;
            }

            // A lookup that returns no response without throwing is still treated as not
            // recognised.
            if (response == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add a site license to Web Application.
        /// </summary>
        /// <param name="serialNumber">The serial number for the site.</param>
        /// <param name="deployMessage">The deploy message: if not null it has an error,
        /// Otherwise it succeeded.</param>
        /// <param name="configHelper">The configstatus  helper to record issues.</param>
        public static bool AddLicense(string serialNumber, string httpsPort,
             string modelManagerHostname, out string deployMessage, VcacLogger logger,
            ConfigurationStatusHelpers configHelper)
        {
            deployMessage = string.Empty;

            // The resource template is filled with the scheme, host and port in that order, so
            // placeholders 0, 1 and 2 must match.
            var modelManagerUri = string.Format(CultureInfo.InvariantCulture,
                 ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationModelManagerWebRootTemplate"),
                "https", modelManagerHostname, httpsPort);

            // The target address is logged before connecting so a failed attempt still shows which
            // host and port were tried.
            logger.LogConfigurationMessage(modelManagerUri);

            try
            {
                // A malformed hostname or port makes the Uri constructor throw UriFormatException,
                // which none of the catch clauses below handle.
                var modelManager =
                  ModelContextFactory.CreateModelContext<ManagementModelEntities>(
                    new Uri(modelManagerUri));


                deployMessage = modelManager.AddMultipleLicenseKeyRequest(serialNumber);
                // The status helper is optional; the logger is not null-checked and must always be
                // supplied.
                if (configHelper != null)
                {
                    configHelper.PushMessage(deployMessage);
                }
                // On success the service's returned message is both recorded and logged, but as a
                // normal message rather than an error.
                logger.LogConfigurationMessage(deployMessage);

                return true;
            }
            catch (LicenseApiException lic)
            {
                deployMessage = lic.Message;
            }
            catch (LicenseInvalidException invalid)
            {
                deployMessage = invalid.Message;
            }
            catch (LicenseNotFoundException notfound)
            {
                deployMessage = notfound.Message;
            }
            catch (InvalidOperationException invalidop)
            {
                deployMessage = invalidop.Message;
            }

            // Every caught failure falls through to here, so its message is recorded once and
            // logged at error level before returning false.
            if (configHelper != null)
            {
                configHelper.PushMessage(deployMessage);
            }
            logger.LogConfigurationMessage(deployMessage, CONFIG_OUTPUT_TYPE.ERROR);
            return false;
        }
    }
}
