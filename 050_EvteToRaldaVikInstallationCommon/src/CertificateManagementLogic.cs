/*
 * Re-establishes certificate trust and rebinds HTTPS certificates by running configuration-tool
 * commands from the Cafe folder under the data install path. ReinitiateTrustWithAppliance reads
 * the repository connection string from web.config through ReadConnectionString. It turns that
 * string into UpdateServerCertificates arguments, quoted with the help of EscapeArgument, and runs
 * the command. UpdateRaldaVikBinding checks the registry for the web site: when it is present, the
 * method rebinds the IIS site's HTTPS port and runs RegisterEndpoint; when it is not, it rebinds
 * the manager service port, either in IIS or directly. Both methods report progress through the
 * optional notify callback and signal failure by throwing CommandLineInstallerException.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceProcess;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using System.Globalization;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml.XPath;

    using EvteTo.RaldaVik.Utilities;

    public static class CertificateManagementLogic
    {
        /// <summary>
        /// Builds an UpdateServerCertificates command from the repository connection string and
        /// runs it from the Cafe folder, blocking until it ends. If the web site name lookup comes
        /// back null or empty, no step runs and the method still returns true. A missing data or
        /// web install path throws instead. The thumbprints go after -tp exactly as given, so the
        /// only outcomes are true or an exception.
        /// </summary>
        public static bool ReinitiateTrustWithAppliance(string trustedCertificateThumbprints, NotifyUserEventHandler notifyUserEvent)
        {
            // gets the web config file location based on the installed components
            // get the repository connection string from web config 
            // parse connection string
            string iisWebWebsiteName = InstallationHelper.GetModelManagerWebWebsiteName;
            if (!string.IsNullOrEmpty(iisWebWebsiteName))
            {
                string packageClinetInstallFolder = InstallationHelper.GetModelManagerDataInstallPath;
                if (!string.IsNullOrEmpty(packageClinetInstallFolder))
                {
                    string webInstallPath = InstallationHelper.GetModelManagerWebInstallPath;
                    if (!string.IsNullOrEmpty(webInstallPath))
                    {
                        string webConfigFilePath = Path.Combine(webInstallPath, "web.config");
                        // Throws ArgumentException when web.config is missing or has no
                        // vcac-repository entry, so no command is ever built without a connection
                        // string.
                        string dbconnString = ReadConnectionString(webConfigFilePath);

                        // SqlConnectionStringBuilder splits the string into typed parts and throws
                        // if the string is not a valid connection string.
                        var sqlConn = new SqlConnectionStringBuilder(dbconnString);

                        // setting command string
                        var sbConfigString = new StringBuilder("UpdateServerCertificates");

                        // data base and server, ALWAYS PROVIDED 
                        sbConfigString.Append(string.Format(CultureInfo.InvariantCulture, " -d \"{0}\"", EscapeArgument(sqlConn.InitialCatalog)));
                        // Database and server are appended even when empty. EscapeArgument hands
                        // null or empty back unchanged, and string.Format prints null as nothing,
                        // which gives an empty quoted argument.
                        sbConfigString.Append(string.Format(CultureInfo.InvariantCulture, " -s \"{0}\"", EscapeArgument(sqlConn.DataSource)));

                        // enable ssl if given as true
                        if (sqlConn.Encrypt)
                        {
                            // Encrypt=true in the connection string turns into the -N switch.
                            // Otherwise the switch is left out.
                            sbConfigString.Append(" -N");
                        }

                        // add sql user and password if given in connection string
                        if (!sqlConn.IntegratedSecurity)
                        {
                            // The user and password are sent only for SQL authentication, when
                            // Integrated Security is false or absent. With Windows authentication
                            // the tool receives neither.
                            sbConfigString.Append(string.Format(CultureInfo.InvariantCulture, " -su \"{0}\"", EscapeArgument(sqlConn.UserID)));
                            // The password is put in the command line in plain text (Vcac-Config
                            // takes it only as -sp), escaped so that a quote or a trailing backslash
                            // in the user name or password stays inside its argument.
                            sbConfigString.Append(string.Format(CultureInfo.InvariantCulture, " -sp \"{0}\"", EscapeArgument(sqlConn.Password)));
                        }

                        // model manager web thumbprints
                        sbConfigString.Append(string.Format(CultureInfo.InvariantCulture, " -tp \"{0}\"", trustedCertificateThumbprints));

                        // verbose logging parameter
                        sbConfigString.Append(" -v");

                        var cafefolderPath = Path.Combine(packageClinetInstallFolder, "Cafe");

                        // notify user of cafe binary being run
                        if (notifyUserEvent != null)
                        {
                            // Tells the user which command is about to run and that its log is
                            // Logs\Vcac-Config.log under the Cafe folder, before the blocking call
                            // starts.
                            notifyUserEvent(CommonStrings.RunningVcacConfigCommand.FormatString(
                                "UpdateServerCertificates",
                                Path.Combine(cafefolderPath, "Logs", "Vcac-Config.log")));
                        }

                        // Result blocks the calling thread until the asynchronous run ends. A
                        // faulted task surfaces as an AggregateException here instead of through
                        // ExecuteWithSuccess.
                        var status = InstallationHelper.CafeRegistrationAsync(cafefolderPath, sbConfigString.ToString()).Result;
                        if (!status.ExecuteWithSuccess)
                        {
                            // notify user of failed operation
                            if (notifyUserEvent != null)
                            {
                                notifyUserEvent(CommonStrings.FailedToUpdateServerCertificates);
                            }

                            // The user first gets the generic failure string; the thrown exception
                            // then carries the tool's own status text as its message.
                            throw new CommandLineInstallerException(status.ExecuteStatusInfo);
                        }
                    }
                    else
                    {
                        // A missing web install path and a missing data install path both report
                        // the same web-location message.
                        throw new CommandLineInstallerException(CommonStrings.FailedToFindModelManagerWebLocation);
                    }
                }
                else
                {
                    throw new CommandLineInstallerException(CommonStrings.FailedToFindModelManagerWebLocation);
                }
            }

            // success
            return true;
        }

        /// <summary>
        /// Binds certificateToBind to an HTTPS port and, on the web site branch, registers the
        /// endpoint. The registry check picks the branch. When the web site is deployed, the IIS
        /// site's port is rebound by certificate hash, and RegisterEndpoint runs with the trimmed
        /// base URL and the same certificate's thumbprint. Otherwise the manager service port is
        /// rebound. Returns true or throws.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "1#")]
        public static bool UpdateRaldaVikBinding(X509Certificate2 certificateToBind, string raldavikBaseUrl, NotifyUserEventHandler notifyUserEvent)
        {
            // check to see if the model manager web is deployed on the machine
            if (InstallationHelper.IsComponentDeployed("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\Website"))
            {
                var iisWebWebsiteName = InstallationHelper.GetModelManagerWebWebsiteName;
                var iisWebwebsiteHttpsPort = InstallationHelper.GetModelManagerWebHttpsPort;
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(CommonStrings.ChangingWebsiteBinding.FormatString(iisWebWebsiteName, iisWebwebsiteHttpsPort));
                }

                // The port comes back as a string; Convert.ToInt32 throws FormatException when it
                // is not a whole number, and that happens before any binding changes.
                var port = Convert.ToInt32(iisWebwebsiteHttpsPort, CultureInfo.InvariantCulture);
                InternetInformationServiceHelper.UpdateBinding(iisWebWebsiteName, port, certificateToBind.GetCertHash(), notifyUserEvent);

                //// Register the endpoints                
                string packageClinetInstallFolder = InstallationHelper.GetModelManagerDataInstallPath;
                // Without a data install path the binding has already changed, but
                // RegisterEndpoint is skipped and the method returns true.
                if (!string.IsNullOrEmpty(packageClinetInstallFolder))
                {
                    // remove /vcac if found
                    string raldaVikFormattedUrl = raldavikBaseUrl;
                    string vCacPath = "/vcac";
                    raldaVikFormattedUrl = raldaVikFormattedUrl.TrimEnd('/');
                    if (raldaVikFormattedUrl.EndsWith(vCacPath, StringComparison.OrdinalIgnoreCase))
                    {
                        raldaVikFormattedUrl = raldaVikFormattedUrl.Substring(0, raldaVikFormattedUrl.Length - vCacPath.Length);
                    }

                    var sbConfigString = new StringBuilder("RegisterEndpoint");
                    sbConfigString.Append(string.Format(CultureInfo.InvariantCulture, " -ea \"{0}\"", raldaVikFormattedUrl));
                    // This is the thumbprint of the certificate just bound in IIS, so the
                    // registered endpoint and the site binding name the same certificate.
                    sbConfigString.Append(string.Format(CultureInfo.InvariantCulture, " -ect \"{0}\"", certificateToBind.Thumbprint));
                    sbConfigString.Append(" -v");

                    var cafefolderPath = Path.Combine(packageClinetInstallFolder, "Cafe");

                    if (notifyUserEvent != null)
                    {
                        notifyUserEvent(CommonStrings.RunningVcacConfigCommand.FormatString(
                            "RegisterEndpoint",
                            Path.Combine(cafefolderPath, "Logs", "Vcac-Config.log")));
                    }

                    var status = InstallationHelper.CafeRegistrationAsync(cafefolderPath, sbConfigString.ToString()).Result;
                    if (!status.ExecuteWithSuccess)
                    {
                        // notify user of failed registration operation
                        if (notifyUserEvent != null)
                        {
                            notifyUserEvent(CommonStrings.FailedToRegisterRaldaVikEndpoints);
                        }

                        // Unlike the trust method, this exception keeps the generic message and
                        // passes the tool's status text as a second argument.
                        throw new CommandLineInstallerException(CommonStrings.FailedToRegisterRaldaVikEndpoints, status.ExecuteStatusInfo);
                    }
                }                
            }
            else
            {
                // otherwise update the manager service binding
                var managerServiceHttpsPort = ManagerServiceHelper.GetManagerServiceHttpsPort;
                var managerServiceWebsiteName = ManagerServiceHelper.GetManagerServiceWebsiteName;

                // Both the site name and the port must be known. If either is missing, nothing is
                // rebound and the method throws.
                if (!string.IsNullOrEmpty(managerServiceWebsiteName) && !string.IsNullOrEmpty(managerServiceHttpsPort))
                {
                    // A Success result from the IIS check sends the binding through IIS by site
                    // name. Any other result binds the certificate to the port directly, under the
                    // manager service application id.
                    var isUsingIis = InternetInformationServiceValidationHelper.VerifyIis7IsInstalled() == ValidationResult.Success;

                    // update binding for ms either in iis or direct with cmd
                    if (isUsingIis)
                    {
                        if (notifyUserEvent != null)
                        {
                            notifyUserEvent(CommonStrings.ChangingMSBindingInIis.FormatString(managerServiceWebsiteName, managerServiceHttpsPort));
                        }

                        var port = Convert.ToInt32(managerServiceHttpsPort, CultureInfo.InvariantCulture);
                        InternetInformationServiceHelper.UpdateBinding(managerServiceWebsiteName, port, certificateToBind.GetCertHash(), notifyUserEvent);
                    }
                    else
                    {
                        if (notifyUserEvent != null)
                        {
                            notifyUserEvent(CommonStrings.ChangingMSBindingInCmd.FormatString(managerServiceHttpsPort));
                        }

                        CertificatesHelper.UpdateCertificatePortBinding(
                            certificateToBind,
                            managerServiceHttpsPort,
                            CommandConstants.ManagerServiceAppId,
                            notifyUserEvent);
                    }
                }
                else 
                {
                    throw new CommandLineInstallerException(CommonStrings.FailedToFindManagerServiceData);
                }
            }

            // success
            return true;
        }

        /// <summary>
        /// Returns the connectionString attribute of the add element named vcac-repository. It
        /// throws ArgumentException when the file does not exist or no such element is found.
        /// </summary>
        private static string ReadConnectionString(string configFilePath)
        {
            if (!File.Exists(configFilePath))
            {
                throw new ArgumentException(CommonStrings.FaildToFindModelManagerWebConfigFile);
            }

            XDocument webConfig = XDocument.Load(configFilePath);
            // The path is evaluated from the document node, so it only matches when the root
            // element is configuration. XPathEvaluate returns object; a node-set is cast to
            // elements, FirstOrDefault takes the first match, and it gives null when nothing
            // matches.
            XElement connectionStringElement = ((System.Collections.IEnumerable)webConfig.XPathEvaluate("configuration/connectionStrings/add[@name='vcac-repository']")).Cast<XElement>().FirstOrDefault();

            if (connectionStringElement == null)
            {
                throw new ArgumentException(CommonStrings.FailedToReadConnectionStringFromConfig);
            }

            return connectionStringElement.Attribute("connectionString").Value;
        }

        /// <summary>
        /// Escapes a value for a double-quoted argument by the Windows command-line rules: a quote
        /// and the backslashes before it, or before the closing quote, are escaped.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Null and empty values are returned as they are, so the caller's surrounding quotes
            // still produce an empty argument.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder builder = new StringBuilder();
            // Counts the current run of backslashes. They are written out only once the next
            // character shows whether they come before a quote.
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Before a quote, the run is doubled and one extra backslash escapes the quote
                // itself. Before any other character, the run is copied unchanged. For example, a,
                // one backslash, quote, b becomes a, three backslashes, quote, b.
                builder.Append('\\', ch == '"' ? (backslashes * 2) + 1 : backslashes);
                backslashes = 0;
                builder.Append(ch);
            }

            // A trailing run is doubled because the caller puts the closing quote right after it.
            // For example, ab followed by one backslash becomes ab followed by two, so the quote
            // still closes the argument.
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }
    }
}
