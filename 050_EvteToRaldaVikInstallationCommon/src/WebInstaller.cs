/*
 * Installs the web component and its WAPI part, and registers catalog types when model manager
 * data is installed in the same run. Install checks the parameters, downloads the server setup,
 * and asks the database whether model manager data is already deployed. That answer picks the
 * installer feature, the configuration templates, the properties file and whether the final
 * registration runs. The web configuration tool's property dictionary is built once and reused for
 * the WAPI configuration tool. After WAPI setup and configuration, a fresh install waits for the
 * WAPI status endpoint through PerformWapiHealthCheck and then registers catalog types. Each step
 * returns false on failure, except the health check, which throws.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Net.Http;
    using System.ServiceProcess;
    using EvteTo.RaldaVik.Utilities;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    /// <summary>
    /// Class that provides logic for installing the components.
    /// </summary>
    public static class WebInstaller
    {
        /// <summary>
        /// Installs the Web package.
        /// </summary>
        /// <param name="parameters">The parameters for the web installation.</param>
        /// <param name="notifyUserEvent">The event handler for user notifications.</param>
        /// <param name="notifyDebuggerEvent">The event handler for user notifications for debugging purpose.</param>
        /// <param name="notifyRepoutilCountEvent">The event handler for Repoutil completion count.</param>
        /// <param name="notifyInstallationFailedEvent">The event handler for reporting that the installation failed.</param>
        /// <returns>Whether the installation was successful.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool Install(WebInstallParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyRepoutilCallsCountEventHandler notifyRepoutilCountEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // Validation mode posts its message before Validate and returns right after it, so
            // nothing is downloaded or installed.
            if (parameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            parameters.Validate();

            if (parameters.ValidationMode)
            {
                return true;
            }

            // Download files
            InstallationHelper.DownloadInstaller(parameters, CommandConstants.ServerSetupFileName, notifyUserEvent, notifyDebuggerEvent);

            // after installation of all components is done the packe client is not configured so we need to assume that the model manager data components need to be installed as well
            bool isModelDataComponentAlreadyInstalled = InstallationHelper.IsModelManagerDataDeployed(SqlValidationHelper.GetSqlConnectionString(parameters.UseWindowsAuthentication, parameters.SqlServer, parameters.DatabaseName,
                parameters.SqlUser, parameters.SqlUserPassword, parameters.UseEncryption));

            // If model manager data is already deployed, only the web feature is installed;
            // otherwise web and model manager data are installed together. The same flag later
            // selects the templates, the properties file and the catalog registration.
            bool isWebDatabaseSetupComandExecutedSuccessfully = InstallationHelper.RunServerInstaller(parameters, isModelDataComponentAlreadyInstalled ? CommandConstants.CustomInstallFeatureWeb : CommandConstants.CustomInstallFeatureWebModelManagerData, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            if (!isWebDatabaseSetupComandExecutedSuccessfully)
            {                
                return false;
            }

            // One log path is shared by the three tools below. Each tool gets its own log file
            // name next to it.
            string logFilename = Embed.GetInstallLogsFullPath(parameters.InstallLogsFolder, notifyDebuggerEvent);

            // The passphrase and every password go through DataProtectionWrapper.Protect. Both
            // thumbprints have their colons removed, so AB:CD:EF becomes ABCDEF. The base URL is
            // built from VraAddress with HttpsApacheHostWithPort, and the upgrade-run flag is
            // always TRUE.
            var webConfigToolCommandParameters = new Dictionary<string, object>
                                                 {
                                                     { "VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR", parameters.InstallerFolder },
                                                     { "VCAC_SERVER_WEBSITE_SECURITY_PASSPHRASE", DataProtectionWrapper.Protect(parameters.SecurityPassphrase) },
                                                     { "VCAC_SERVER_WEBSITE_NAME", parameters.WebsiteName },
                                                     { "VCAC_SERVER_WEBSITE_HTTPS_PORT", parameters.HttpsPort },
                                                     { "VCAC_SERVER_WEBSITE_SSL_THUMBPRINT", parameters.SslCertificateThumbprint.RemoveSubstrings(":") },
                                                     { "VCAC_SERVER_WEBSITE_USE_SAME_IIS_SSL_THUMBPRINT", false.ToString().ToUpperInvariant() },
                                                     { "VCAC_SERVER_WEBSITE_WINDOWS_USERNAME", parameters.ServiceUser },
                                                     { "VCAC_SERVER_WEBSITE_WINDOWS_PASSWORD", DataProtectionWrapper.Protect(parameters.ServiceUserPassword) },
                                                     { "VCAC_SERVER_WEBSITE_HOSTNAME", InstallationHelper.FullHostName },
                                                     { "VCAC_SERVER_WEBSITE_VCAC_BASE_URL", CommandConstants.HttpsApacheHostWithPort.FormatString(parameters.VraAddress) },
                                                     { "VCAC_SERVER_WEBSITE_RALDAVIK_BASE_URL", parameters.RaldaVikWebAddress },
                                                     { "VCAC_SERVER_DATABASE_SERVER_NAME", parameters.SqlServer },
                                                     { "VCAC_SERVER_DATABASE_NAME", parameters.DatabaseName.Trim() },
                                                     { "VCAC_SERVER_DATABASE_USE_SSL_ENCRYPTION", parameters.UseEncryption },
                                                     { "VCAC_SERVER_WEBSITE_INSTALLDIR", parameters.InstallationPath },
                                                     { "VCAC_SERVER_WEBSITE_UPGRADE_RUN", true.ToString().ToUpperInvariant() },
                                                     { "VCAC_SERVER_DATABASE_USE_WINDOWS_CREDENTIALS", parameters.UseWindowsAuthentication.ToString().ToUpperInvariant() },
                                                     { "VCAC_SERVER_DATABASE_USERNAME", parameters.SqlUser },
                                                     { "VCAC_SERVER_DATABASE_PASSWORD", DataProtectionWrapper.Protect(parameters.SqlUserPassword) },
                                                     { "VCAC_APPLIANCE_BASE_URL", parameters.VraAddress },
                                                     { "VCAC_DEFAULT_TENANT", parameters.DefaultTenant },
                                                     { "VCAC_SERVER_WEBSITE_VCAC_CAFE_SSL_THUMBPRINT", parameters.VraWebCertificateThumbprint.RemoveSubstrings(":") },
                                                     { "VCAC_SERVER_WEBSITE_VCAC_LOGIN_USERNAME", parameters.VidmAdminUser },
                                                     { "VCAC_SERVER_WEBSITE_VCAC_LOGIN_PASSWORD", DataProtectionWrapper.Protect(parameters.VidmAdminPassword) },
                                                     { InstallationHelper.LogFolderPathPropertyName, logFilename },
                                                     { "VCAC_INSTALL_LOG_FILENAME", "vCAC-Config.log" },
                                                     { "VCAC_CONFIG_TOOL_DESTINATION_PATH", InstallationHelper.GetConfigToolDestinationPath(parameters.InstallationPath) }
                                                 };

            // With model data already deployed, the plain web template and comment files are used;
            // otherwise the ModelManagerData variants are used, matching the feature installed
            // above.
            var webConfigToolCommandLineInstaller = new CommandLineInstallerBaseClass(false, "vCAC-Server-Custom-Web-ConfigTool", isModelDataComponentAlreadyInstalled ? "vCAC-Server-Custom-Web-ConfigTool.Template.txt" : "vCAC-Server-Custom-Web-ModelManagerData-ConfigTool.Template.txt", isModelDataComponentAlreadyInstalled ? "vCAC-Server-Custom-Web-ConfigTool.Comment.txt" : "vCAC-Server-Custom-Web-ModelManagerData-ConfigTool.Comment.txt");
            webConfigToolCommandLineInstaller.Add(webConfigToolCommandParameters);
            webConfigToolCommandLineInstaller.PopupErrorMessage = CommonStrings.ErrorInstallingVcacServerConfigToolCommandLineInstaller;
            webConfigToolCommandLineInstaller.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            webConfigToolCommandLineInstaller.SetLogFileToMonitor(notifyRepoutilCountEvent);

            // The properties file follows the same flag as the templates, so all three choices
            // stay consistent.
            string configFileName = isModelDataComponentAlreadyInstalled ? "ConfigToolProperties.vCAC-Server-Web-ConfigTool.xml" : "ConfigToolProperties.vCAC-Server-Web-ModelManagerData-ConfigTool.xml";
            var isWebConfigToolCommandConfigured = webConfigToolCommandLineInstaller.Config(configFileName, Assembly.GetExecutingAssembly());
            if (!isWebConfigToolCommandConfigured)
            {
               return false;
            }

            // Download files
            InstallationHelper.DownloadInstaller(parameters, CommandConstants.WapiSetupFileName, notifyUserEvent, notifyDebuggerEvent);

            // Run the WAPI Setup command
            // At this point the web part is configured and in order to access the Web Site api endpoints we need to work agains the WAPI
            var wapiSetupCommandLineInstaller = new CommandLineInstallerBaseClass(false, "vCAC Wapi Custom Setup", "vCAC-WAPI-Custom-Setup.Template.txt", "vCAC-WAPI-Custom-Setup.Comment.txt",
                CommandConstants.CustomInstallAllFeatures, parameters.InstallationPath);
            wapiSetupCommandLineInstaller.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            var wapiSetupCommandParameters = new Dictionary<string, object>
                                             {
                                                 { "VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR", parameters.InstallerFolder },
                                                 { InstallationHelper.LogFolderPathPropertyName, logFilename },
                                                 { "VCAC_INSTALL_LOG_FILENAME", "Wapi-Setup.log" }
                                             };
            wapiSetupCommandLineInstaller.Add(wapiSetupCommandParameters);
            wapiSetupCommandLineInstaller.PopupErrorMessage = CommonStrings.ErrorInstallingVcacWapiSetupCommandLineInstaller;
            // Unlike the configuration steps, WAPI setup runs through Install, with all features
            // and the installation path passed to the constructor. Its result reuses the earlier
            // success flag.
            isWebDatabaseSetupComandExecutedSuccessfully = wapiSetupCommandLineInstaller.Install();
            if (!isWebDatabaseSetupComandExecutedSuccessfully)
            {
                return false;
            }

            var wapiConfigToolCommandLineInstaller = new CommandLineInstallerBaseClass(false, "vCAC-Wapi-ConfigTool", "vCAC-WAPI-ConfigTool.Template.txt", "vCAC-WAPI-ConfigTool.Comment.txt");
            // The whole web property dictionary is reused, so the WAPI configuration tool receives
            // the same site, database, credential and URL values as the web tool.
            wapiConfigToolCommandLineInstaller.Add(webConfigToolCommandParameters); // FEATURE areas and some DB parameters are duplicates but they work
            // The log file name is given again after the shared dictionary, as Wapi-Config.log for
            // this tool.
            wapiConfigToolCommandLineInstaller.Add("VCAC_INSTALL_LOG_FILENAME", "Wapi-Config.log");
            wapiConfigToolCommandLineInstaller.PopupErrorMessage = CommonStrings.ErrorInstallingVcacWapiConfigToolCommandLineInstaller;
            wapiConfigToolCommandLineInstaller.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            wapiConfigToolCommandLineInstaller.SetLogFileToMonitor(notifyRepoutilCountEvent);

            var isWapiConfigToolCommandConfigured = wapiConfigToolCommandLineInstaller.Config("ConfigToolProperties.WAPI-ConfigTool.xml", Assembly.GetExecutingAssembly());
            if (!isWapiConfigToolCommandConfigured)
            {
                return false;
            }

            // only make the registration if the model data was not installed before; otherwise the component already takes care of its registration
            if (!isModelDataComponentAlreadyInstalled)
            {
                // verify the WAPI is up and running
                PerformWapiHealthCheck(parameters.RaldaVikWebAddress, notifyUserEvent, notifyDebuggerEvent);

                // Registration runs only after the health check returns, because
                // PerformWapiHealthCheck throws if the WAPI does not report itself as registered
                // before the timeout.
                if (notifyDebuggerEvent != null)
                {
                    notifyDebuggerEvent(CommonStrings.CatalogTypesRegistrationStarting);
                }

                // Blocks on the asynchronous registration. On success, the status text only goes
                // to the debugger handler.
                var registrationStatus = InstallationHelper.RegisterCatalogTypes(parameters.InstallationPath).Result;
                if (registrationStatus.ExecuteWithSuccess)
                {
                    if (notifyDebuggerEvent != null)
                    {
                        notifyDebuggerEvent(registrationStatus.ExecuteStatusInfo);
                    }
                }
                else
                {
                    if (notifyInstallationFailedEvent != null)
                    {
                        // An extra installer instance, built with true and an empty name, only
                        // carries the registration status text as PopupErrorMessage, so the
                        // failure handler receives it the same way as a failed step. If there is
                        // no handler, false is returned without a message.
                        var genericErrorMessageInstaller = new CommandLineInstallerBaseClass(true, string.Empty, "vCAC-Server-Custom-Web-ConfigTool.Template.txt", "vCAC-Server-Custom-Web-ConfigTool.Comment.txt")
                        {
                            PopupErrorMessage = registrationStatus.ExecuteStatusInfo
                        };

                        notifyInstallationFailedEvent(genericErrorMessageInstaller);
                    }

                    return false;
                }

                return true;
            }

            // With model data already deployed, registration is skipped and the run succeeds once
            // the WAPI configuration has passed.
            return true;
        }

        /// <summary>
        /// Waits for the WAPI without pinning a certificate: null is passed, so the handler's
        /// default certificate validation applies.
        /// </summary>
        public static void PerformWapiHealthCheck(string wapiHost, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            PerformWapiHealthCheck(wapiHost, notifyUserEvent, notifyDebuggerEvent, null);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static void PerformWapiHealthCheck(string wapiHost, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, X509Certificate2 expectedCertificate)
        {
            using (var httpHandler = new WebRequestHandler())
            {
                // we need to validate the certificate if this is present
                if (expectedCertificate != null)
                {
                    // With an expected certificate, the server is accepted when its certificate
                    // hash equals that certificate's hash byte for byte. sslPolicyErrors is not
                    // consulted, so the hash comparison alone decides.
                    httpHandler.ServerCertificateValidationCallback =
                        (sender, certificate, chain, sslPolicyErrors) => certificate.GetCertHash().SequenceEqual(expectedCertificate.GetCertHash());
                }

                using (var httpClient = new HttpClient(httpHandler))
                {
                    var statusUri = new Uri("https://{0}/wapi/api/status/web".FormatString(wapiHost));
                    // DateTime.Now marks the start. Because this is a do-while loop, at least one
                    // request is made even with a zero timeout.
                    var startTime = DateTime.Now;

                    do
                    {
                        try
                        {
                            // Result blocks until the request ends. A connection or TLS failure
                            // arrives as an exception and lands in the catch below.
                            var response = httpClient.GetAsync(statusUri).Result;

                            string responseString = response.Content.ReadAsStringAsync().Result;

                            // A non-success status or a body without REGISTERED is not logged; the
                            // loop simply waits and tries again.
                            if (response.IsSuccessStatusCode && responseString.ToUpperInvariant().Contains("REGISTERED"))
                            {
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Each failed request logs the exception together with the time in UTC
                            // and local form as yyyy-MM-dd HH:mm:ss, and the retries continue.
                            if (notifyDebuggerEvent != null)
                            {
                                DateTime now = DateTime.Now;
                                string localTime = "[UTC:{0} Local:{1}]".FormatString(now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture), now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture));
                                notifyDebuggerEvent(CommonStrings.WapiStatusRetrieveFailed.FormatString(localTime, ex.ToString()));
                            }
                        }

                        // The sleep follows every attempt that did not return, including the last
                        // one before the timeout check.
                        System.Threading.Thread.Sleep(CommandConstants.WapiHealthCheckDelay);
                    }
                    while (DateTime.Now.Subtract(startTime).TotalMilliseconds <= CommandConstants.WapiHealthCheckTimeout.TotalMilliseconds);
                }
            }

            // The same message, holding the host and the timeout in seconds, goes to the user and
            // into the thrown exception.
            if (notifyUserEvent != null)
            {
                notifyUserEvent(CommonStrings.WapiFailedToStartMessage.FormatString(wapiHost, CommandConstants.WapiHealthCheckTimeout.TotalSeconds));
            }

            throw new Exception(CommonStrings.WapiFailedToStartMessage.FormatString(wapiHost, CommandConstants.WapiHealthCheckTimeout.TotalSeconds));
        }
    }
}
