/*
 * Manages IIS on the local machine through Microsoft.Web.Administration's ServerManager. It can
 * start or stop a site, run iisreset.exe, create or update a certificate binding on a port, rename
 * an application path, read back a binding's certificate, and report a site or app pool's run
 * state or first worker process id. It can also read a repository connection string from a config
 * file. Each method opens and disposes its own ServerManager, so calls share no state.
 * Configuration edits are persisted only by the CommitChanges call inside the same method.
 * Progress and results go to the caller's notify handler.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Microsoft.Web.Administration;

using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    public static class InternetInformationServiceHelper
    {
        /// <summary>
        /// Stop runs before Start, so Restart stops and then starts the site; a name matched
        /// case-insensitively with no site found throws instead of doing nothing.
        /// </summary>
        public static void IisResetSite(RestartOption option, string siteName, NotifyUserEventHandler notifyUserEvent)
        {
            // Opens the local server's IIS configuration; the manager is disposed when the using
            // block ends, so the site object must not be used afterwards.
            using (var iisManager = ServerManager.OpenRemote("localhost"))
            {
                // The first site whose name matches ignoring case is used, so "Default Web Site"
                // and "default web site" find the same site.
                var site = iisManager.Sites.FirstOrDefault(s => s.Name.Equals(siteName, StringComparison.OrdinalIgnoreCase));

                if (site != null)
                {
                    if (option == RestartOption.Stop || option == RestartOption.Restart)
                    {
                        notifyUserEvent.Call(CommonStrings.IISWebsiteResetOperation.FormatString(RestartOption.Stop.ToString(), siteName));
                        site.Stop();
                    }

                    if (option == RestartOption.Start || option == RestartOption.Restart)
                    {
                        notifyUserEvent.Call(CommonStrings.IISWebsiteResetOperation.FormatString(RestartOption.Start.ToString(), siteName));
                        site.Start();
                    }
                }
                else
                {
                    throw new InvalidOperationException(CommonStrings.SelectedWebsiteDoesNotExistMessage.FormatString(siteName));
                }
            }
        }

        public static void IisReset(RestartOption option, NotifyUserEventHandler notifyUserEvent)
        {
            // The enum name becomes the iisreset switch, so RestartOption.Stop runs "iisreset.exe
            // /Stop".
            string arguments = "/" + option.ToString();
            if (notifyUserEvent != null)
            {
                notifyUserEvent(string.Format(System.Globalization.CultureInfo.InvariantCulture, CommonStrings.IISResetOperation, option.ToString()));
            }

            using (var process = new Process())
            {
                // UseShellExecute must be false for RedirectStandardOutput to work, and the
                // hidden, windowless settings keep the tool from showing a console.
                process.StartInfo = new ProcessStartInfo("iisreset.exe", arguments)
                                        {
                                            ErrorDialog = false,
                                            CreateNoWindow = true,
                                            UseShellExecute = false,
                                            RedirectStandardOutput = true,
                                            WindowStyle = ProcessWindowStyle.Hidden
                                        };
                process.Start();
                process.WaitForExit();
                // Output is read only after the process has exited, and the whole text is
                // forwarded to the user as one message.
                string resultString = process.StandardOutput.ReadToEnd();

                notifyUserEvent.Call(resultString);

                // A non-zero exit code only produces a warning message; nothing is thrown, so the
                // caller carries on.
                if (process.ExitCode != 0)
                {
                    string warningMessage = CommonStrings.ExecutionFailedWithExitCode.FormatString(process.ExitCode);
                    notifyUserEvent.Call(CommonStrings.WarningMessageTemplate.FormatString(warningMessage));
                }
            }
        }

        /// <summary>
        /// Updates the binding on IIS with specified certificate.
        /// </summary>
        public static void UpdateBinding(string siteName, int port, byte[] certificateHash, NotifyUserEventHandler notifyUserEvent)
        {
            try
            {
                using (var serverManager = new ServerManager())
                {
                    var websiteSite = serverManager.Sites.FirstOrDefault(site => site.Name.Equals(siteName, StringComparison.OrdinalIgnoreCase));

                    if (websiteSite != null)
                    {
                        // The first binding on the given port is taken whatever its protocol or
                        // host; bindings without an endpoint are skipped.
                        var binding = websiteSite.Bindings.Where(b => b.EndPoint != null && b.EndPoint.Port == port).FirstOrDefault();

                        if (binding == null)
                        {
                            notifyUserEvent.Call(string.Format(System.Globalization.CultureInfo.InvariantCulture, CommonStrings.CreatingIISBinding, siteName, port.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                            // For port 443 this yields "*:443:", meaning all addresses, port 443
                            // and no host header.
                            string bindingEndpoint = string.Format(System.Globalization.CultureInfo.InvariantCulture, "*:{0}:", port);
                            // By default creates https binding
                            binding = websiteSite.Bindings.Add(bindingEndpoint, certificateHash, StoreName.My.ToString());
                        }
                        else
                        {
                            notifyUserEvent.Call(string.Format(System.Globalization.CultureInfo.InvariantCulture, CommonStrings.CreatingIISBinding, siteName, port.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                            // An existing binding keeps its protocol, endpoint and store, and only
                            // its certificate hash is replaced.
                            binding.CertificateHash = certificateHash;
                        }

                        // Neither the new binding nor the changed hash is saved until this call.
                        serverManager.CommitChanges();
                    }
                    else
                    {
                        // This InvalidOperationException is not a ServerManagerException, so it
                        // passes the catch below and reaches the caller unwrapped.
                        throw new InvalidOperationException(CommonStrings.SelectedWebsiteDoesNotExistMessage.FormatString(siteName));
                    }
                }
            }
            catch (ServerManagerException ex)
            {
                // The failure is reported to the user first and then rethrown wrapped, keeping the
                // original exception as the inner one.
                notifyUserEvent.Call(CommonStrings.FailedToUpdateIISBinding.FormatString(ex.Message));
                throw new CommandLineInstallerException(CommonStrings.FailedToUpdateIISBinding.FormatString(ex.Message), ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static ComponentState GetWebsiteApplicationComponentState(string siteName, string appName)
        {
            // Stays Unknown if the site or the application is not found, which maps to
            // ComponentState.Unknown below.
            ObjectState state = ObjectState.Unknown;

            try
            {
                using (var iisManager = ServerManager.OpenRemote("localhost"))
                {
                    var site = iisManager.Sites[siteName];
                    if (site != null)
                    {
                        // Site state is the riference state of the Site/Application
                        // Site state may be == ObjectState.Started but Application or AppPool state could be == ObjectState.Stopped
                        if (!string.IsNullOrWhiteSpace(appName) && site.State == ObjectState.Started)
                        {
                            // An appName of "Repository" becomes the application path
                            // "/Repository".
                            var appPath = "/{0}".FormatString(appName);
                            var app = site.Applications[appPath];
                            if (app != null)
                            {
                                // The application's pool, not the site, supplies the state,
                                // because a started site can host an application whose pool is
                                // stopped.
                                var appPool = iisManager.ApplicationPools[app.ApplicationPoolName];
                                state = appPool.State;
                            }
                        }
                        else
                        {
                            state = site.State;
                        }
                    }
                }

                // Only Started maps to Started; the transitional Starting and Stopping states are
                // reported as Stopped.
                switch (state)
                {
                    case ObjectState.Started:
                        return ComponentState.Started;
                    case ObjectState.Stopped:
                    case ObjectState.Stopping:
                    case ObjectState.Starting:
                        return ComponentState.Stopped;
                    default:
                        return ComponentState.Unknown;
                }
            }
            catch (Exception)
            {
                // Any failure while reading IIS, including a missing app pool, ends in Unknown
                // rather than an exception.
                return ComponentState.Unknown;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int GetAppPoolFirstWorkerProcessId(string siteName, string appName)
        {
            try
            {
                using (var iisManager = ServerManager.OpenRemote("localhost"))
                {
                    var site = iisManager.Sites[siteName];
                    // A worker process id is sought only when the site is started and an
                    // application name is given.
                    if (site != null && site.State == ObjectState.Started && !string.IsNullOrWhiteSpace(appName))
                    {
                        var appPath = "/{0}".FormatString(appName);
                        var app = site.Applications[appPath];
                        if (app != null)
                        {
                            var appPool = iisManager.ApplicationPools[app.ApplicationPoolName];
                            if (appPool.State == ObjectState.Started)
                            {
                                // First() throws when a started pool has no worker process yet;
                                // the catch below turns that into a return of 0.
                                return appPool.WorkerProcesses.First().ProcessId;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignored.
            }

            // Zero means no worker process id could be found.
            return 0;
        }

        /// <summary>
        /// Loads the connection string from the attribute defined in configuration file.
        /// </summary>
        /// <param name="configPathFileName">Representing the full path to the config file.</param>
        /// <returns>Connection string as stored in the file. There is no validation performed on the returned data.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public static string GetRepositoryConnectionString(string configPathFileName)
        {
            string repoConnectionString = string.Empty;

            // The connection string of the connectionStrings entry named 'vcac-repository' is
            // tried first.
            repoConnectionString = ConfigurationFileSettingsHelper.GetNodeAttributeValue(configPathFileName, "configuration/connectionStrings", "add[@name='vcac-repository']", "connectionString");

            // When that entry is absent or empty, the server and database attributes of the
            // repository element are used instead.
            if (string.IsNullOrEmpty(repoConnectionString))
            {
                var repositoryServer = string.Empty;
                var repositoryDatabase = string.Empty;

                repositoryServer = ConfigurationFileSettingsHelper.GetNodeAttributeValue(configPathFileName, "configuration/repository", "server");
                repositoryDatabase = ConfigurationFileSettingsHelper.GetNodeAttributeValue(configPathFileName, "configuration/repository", "database");

                // Both attributes must be non-empty; otherwise the empty string is returned.
                if (!string.IsNullOrEmpty(repositoryServer) &&
                    !string.IsNullOrEmpty(repositoryDatabase))
                {
                    repoConnectionString = SqlValidationHelper.GetSqlConnectionString(true, repositoryServer, repositoryDatabase, null, null, false);
                }
            }

            return repoConnectionString;
        }

        public static void RenameVirtualApplication(string currentName, string newName, string siteName)
        {
            using (var iisManager = new ServerManager())
            {
                // Both names are given a leading slash when missing, so "Repo" and "/Repo" address
                // the same application path.
                if (!currentName.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                {
                    currentName = "/" + currentName;
                }

                if (!newName.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                {
                    newName = "/" + newName;
                }

                var site = iisManager.Sites[siteName];
                var application = site.Applications[currentName];
                // Setting Path renames the application; the change is saved by the CommitChanges
                // that follows.
                application.Path = newName;

                iisManager.CommitChanges();
            }
        }

        /// <summary>
        /// Get the certificate instaled on IIS Website.
        /// </summary>
        public static X509Certificate2 GetCertificateFromIisBinding(string siteName, string httpsPort)
        {
            // For httpsPort "443" this is "*:443:", and it must equal BindingInformation exactly,
            // so bindings on a specific IP or host header do not match.
            string httpsPortBinding = string.Format(System.Globalization.CultureInfo.InvariantCulture, "*:{0}:", httpsPort);

            using (var iisManager = new ServerManager())
            {
                var site = iisManager.Sites[siteName];
                if (site != null)
                {
                    foreach (Binding binding in site.Bindings)
                    {
                        if (binding.BindingInformation == httpsPortBinding)
                        {
                            // The first matching binding's certificate is resolved from its hash
                            // and store name.
                            return CertificatesHelper.GetCertificate(binding.CertificateHash, binding.CertificateStoreName);
                        }
                    }
                }
            }

            // Null is returned when the site or a matching binding is missing.
            return null;
        }
    }
}
