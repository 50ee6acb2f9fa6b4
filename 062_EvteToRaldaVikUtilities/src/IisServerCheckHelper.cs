namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Web;
    using System.Web.SessionState;
    using Microsoft.Win32;
    using Microsoft.Web.Administration;

    /// <summary>
    /// Used for IIS prerequisites checking.
    /// </summary>
    public static class IisServerCheckHelper
    {
        /// <summary>
        /// IIS components registry path.
        /// </summary>
        private const string IisComponentsRegistryPath = @"SOFTWARE\Microsoft\InetStp\Components";

        /// <summary>
        /// Registry name of NTLM provider.
        /// </summary>
        private const string IisNtlmProvider = "NTLM";

        /// <summary>
        /// Registry name of Negotiate provider.
        /// </summary>
        private const string IisNegotiateProvider = "Negotiate";

        /// <summary>
        /// Providers configuration section tag.
        /// </summary>
        private const string IisProvidersTag = "providers";

        /// <summary>
        /// Add configuration section tag.
        /// </summary>
        private const string IisAddTag = "add";

        /// <summary>
        /// Extended protection configurations section tag.
        /// </summary>
        private const string IisExtendedProtectionTag = "extendedProtection";

        /// <summary>
        /// KernelMode attribute name.
        /// </summary>
        private const string IisKernelModeAttribute = "useKernelMode";

        /// <summary>
        /// Enabled attribute name.
        /// </summary>
        private const string IisEnabledAttribute = "enabled";

        /// <summary>
        /// TokenChecking attribute name.
        /// </summary>
        private const string IisTokenCheckingAttribute = "tokenChecking";

        /// <summary>
        /// Value attribute name.
        /// </summary>
        private const string IisValueAttribute = "value";

        /// <summary>
        /// Windows authentication module path.
        /// </summary>
        private const string IisWindowsAuthenticationSectionPath = "system.webServer/security/authentication/windowsAuthentication";

        /// <summary>
        /// Anonymous authentication module path.
        /// </summary>
        private const string IisAnonymousAuthenticationSectionPath = "system.webServer/security/authentication/anonymousAuthentication";

        /// <summary>
        /// Windows authentication module name.
        /// </summary>
        private const string IisWindowsAuthenticationModuleName = "WindowsAuthentication";

        /// <summary>
        /// Anonymous  authentication module name.
        /// </summary>
        private const string IisAnonymousAuthenticationModuleName = "AnonymousAuthentication";

        /// <summary>
        /// WebDAV module name.
        /// </summary>
        private const string IisWebDavModuleName = "WebDAV";

        /// <summary>
        /// ASP.NET impersonation configuration section path.
        /// </summary>
        private const string IisAspNetImpersonationSectionPath = "system.web/identity";

        /// <summary>
        /// ASP.NET impersonation attribute name.
        /// </summary>
        private const string IisAspNetImpersonationAttributeName = "impersonate";

        /// <summary>
        /// Session State configuration section path.
        /// </summary>
        private const string IisSessionStateSectionPath = "system.web/sessionState";

        /// <summary>
        /// Session State mode attribute name.
        /// </summary>
        private const string IisSessionStateModeAttributeName = "mode";

        /// <summary>
        /// Session State cookieless attribute name.
        /// </summary>
        private const string IisSessionStateCookielessAttributeName = "cookieless";

        /// <summary>
        /// World Wide Web Publishing Service name.
        /// </summary>
        private const string IisServiceName = "W3SVC";

        /// <summary>
        /// IIS Admin Service name.
        /// </summary>
        private const string IisAdminServiceName = "IIS Admin Service";

        /// <summary>
        /// Net.Tcp Port Sharing Service name.
        /// </summary>
        private const string IisNetTcpPortSharingServiceName = "NetTcpPortSharing";

        /// <summary>
        /// Net.Tcp Port Sharing Display Name.
        /// </summary>
        private const string IisNetTcpPortSharingServiceDisplayName = "Net.Tcp Port Sharing Service";

        /// <summary>
        /// Net.Tcp Listener Service name.
        /// </summary>
        private const string IisNetTcpListenerServiceName = "NetTcpActivator";

        /// <summary>
        /// World Wide Web Publishing Service name.
        /// </summary>
        private const string WorldWideWebPublishingServiceName = "World Wide Web Publishing Service";

        /// <summary>
        /// Defines for how long iis service should start.
        /// </summary>
        private static readonly TimeSpan WaitForIisServiceToStartTimeout = new TimeSpan(0, 1, 0);

        /// <summary>
        /// Determines whether the IIS 7 is installed on the caller machine.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the IIS 7 is installed on the caller machine; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIis7Installed()
        {
            // The MajorVersion value under the InetStp key holds the installed major version of
            // the web server.
            return IsIis7Installed(@"SOFTWARE\Microsoft\InetStp", "MajorVersion");
        }

        /// <summary>
        /// Determines whether the IIS 7 is installed on the caller machine.
        /// </summary>
        /// <param name="iisRootKey">The IIS root key from registry.</param>
        /// <param name="iisKeyValue">The IIS root key value from registry.</param>
        /// <returns>
        /// <c>true</c> if the IIS 7 is installed on the caller machine; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIis7Installed(string iisRootKey, string iisKeyValue)
        {
            var iis7Installed = false;
            int keyValue = 0;
            if (CommonUtilityHelper.GetRegistryValue<int>(RegistryHive.LocalMachine, string.Empty, iisRootKey, iisKeyValue, RegistryValueKind.DWord, out keyValue))
            {
                // The version must be 7 or higher and the W3SVC service must also be installed. A
                // missing or unreadable registry value leaves the result false.
                iis7Installed = keyValue >= 7 && ServiceHelper.IsWindowsServiceInstalled(IisServiceName);
            }

            return iis7Installed;
        }

        /// <summary>
        /// Determines whether the IIS 7 server is running.
        /// Returns false in case service is running but not responding.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the IIS 7 server is running; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIis7ServerRunning()
        {
            var fqdnHostName = CommonUtilityHelper.GetFQDNHostName();
            // The service name is compared without regard to case.
            var iisService = ServiceController.GetServices(fqdnHostName)
                                              .Where(x => x.ServiceName.ToUpperInvariant() == IisServiceName.ToUpperInvariant())
                                              .FirstOrDefault();

            if (iisService != null)
            {
                if (iisService.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
                else if (iisService.Status == ServiceControllerStatus.StartPending ||
                         iisService.Status == ServiceControllerStatus.ContinuePending)
                {
                    try
                    {
                        iisService.WaitForStatus(ServiceControllerStatus.Running, IisServerCheckHelper.WaitForIisServiceToStartTimeout);
                        return true;
                    }
                    catch (System.ServiceProcess.TimeoutException)
                    {
                        // punt due to the service remains not responding
                    }
                }
            }

            // Stopped, paused, stopping and missing services all return false.
            return false;
        }

        /// <summary>
        /// Determines whether the IIS 7 server is responding.
        /// </summary>
        /// <param name="webserverUri">The web server Uri.</param>
        /// <returns>
        /// <c>true</c> if the IIS 7 server is responding; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIis7ServerResponding(Uri webserverUri)
        {
            var isResponding = false;

            try
            {
                // A HEAD request asks for the status only, without the response body. The current
                // user's default credentials are sent so that sites with Windows authentication
                // can answer.
                var request = WebRequest.Create(webserverUri) as HttpWebRequest;
                request.Method = "HEAD";
                request.Credentials = CredentialCache.DefaultCredentials;

                // GetResponse throws WebException for error status codes, so any non-success
                // status ends in the catch; only 200 counts as responding.
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        isResponding = true;
                    }
                }
            }
            catch (WebException)
            {
                isResponding = false;
            }

            return isResponding;
        }

        /// <summary>
        /// Retrieves the IIS disabled services.
        /// </summary>
        /// <returns>A collection of disabled service names.</returns>
        public static IList<string> RetrieveIisDisabledServices()
        {
            // Services that the IIS Admin Service depends on and that are disabled.
            var disabledServices = ServiceHelper.RetrieveDisabledDependedOnServices(IisAdminServiceName).ToList();

            var iisDependedServices = ServiceHelper.RetrieveDisabledDependedOnServices(WorldWideWebPublishingServiceName);

            // Services that the web publishing service depends on are added only when not already
            // listed, so each name appears once.
            disabledServices.AddRange(iisDependedServices.Where(serviceName => !disabledServices.Contains(serviceName)));

            // Check if Net.Tcp Port sharing service was disabled
            // but it's display name will be NetTcpActivator, so add a special check for this service
            if (!disabledServices.Contains(IisNetTcpPortSharingServiceDisplayName) &&
                ServiceHelper.IsWindowsServiceInstalled(IisNetTcpPortSharingServiceName) &&
                ServiceHelper.IsWindowsServiceInstalled(IisNetTcpListenerServiceName) &&
                ServiceHelper.GetWindowsServiceStartupType(IisNetTcpPortSharingServiceName) == ServiceStartMode.Disabled &&
                ServiceHelper.GetWindowsServiceStartupType(IisNetTcpListenerServiceName) == ServiceStartMode.Automatic &&
                ServiceHelper.IsWindowsServiceStopped(IisNetTcpPortSharingServiceName))
            {
                disabledServices.Add(IisNetTcpPortSharingServiceDisplayName);
            }

            return disabledServices;
        }

        /// <summary>
        /// Determines whether the Windows Authentication is enabled.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if Windows authentication is enabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWindowsAuthenticationEnabled(string website)
        {
            // Without the module's registry flag the check fails without opening the server
            // configuration.
            if (!IsRequiredModuleInstalled(IisComponentsRegistryPath, IisWindowsAuthenticationModuleName))
            {
                return false;
            }

            var enabled = false;

            using (var serverManager = new ServerManager())
            {
                var enabledAttribute = GetConfigurationSectionAttribute(serverManager, website, IisWindowsAuthenticationSectionPath, IisEnabledAttribute);

                // A missing attribute or value leaves the result false.
                if (enabledAttribute != null && enabledAttribute.Value != null)
                {
                    enabled = (bool)enabledAttribute.Value;
                }
            }

            return enabled;
        }

        /// <summary>
        /// Determines whether the Anonymous Authentication is disabled.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if Anonymous Authentication is disabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAnonymousAuthenticationDisabled(string website)
        {
            if (!IsRequiredModuleInstalled(IisComponentsRegistryPath, IisAnonymousAuthenticationModuleName))
            {
                return false;
            }

            var disabled = false;

            using (var serverManager = new ServerManager())
            {
                var enabledAttribute = GetConfigurationSectionAttribute(serverManager, website, IisAnonymousAuthenticationSectionPath, IisEnabledAttribute);

                // An attribute that cannot be read gives false, so anonymous authentication is not
                // reported as disabled when the state is unknown.
                if (enabledAttribute != null && enabledAttribute.Value != null)
                {
                    disabled = !(bool)enabledAttribute.Value;
                }
            }

            return disabled;
        }

        /// <summary>
        /// Determines whether the Negotiate provider is enabled.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if the Negotiate provider is enabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWindowsAuthenticationNegotiateProviderEnabled(string website)
        {
            if (!IsRequiredModuleInstalled(IisComponentsRegistryPath, IisWindowsAuthenticationModuleName))
            {
                return false;
            }

            var windowsAuthenticationProviders = GetWindowsAuthenticationProviders(website);
            // Provider values are compared case-sensitively against the exact names "Negotiate"
            // and "NTLM".
            return windowsAuthenticationProviders.Contains(IisNegotiateProvider);
        }

        /// <summary>
        /// Determines whether the NTLM provider is enabled.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if the NTLM provider is enabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWindowsAuthenticationNtlmProviderEnabled(string website)
        {
            if (!IsRequiredModuleInstalled(IisComponentsRegistryPath, IisWindowsAuthenticationModuleName))
            {
                return false;
            }

            var windowsAuthenticationProviders = GetWindowsAuthenticationProviders(website);
            return windowsAuthenticationProviders.Contains(IisNtlmProvider);
        }

        /// <summary>
        /// Determines whether the Windows Authentication Extended Protection is disabled.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if Windows Authentication Extended Protection is disabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWindowsAuthenticationExtendedProtectionDisabled(string website)
        {
            if (!IsRequiredModuleInstalled(IisComponentsRegistryPath, IisWindowsAuthenticationModuleName))
            {
                return false;
            }

            // With the module installed, a missing site, section or extendedProtection element
            // counts as disabled.
            var disabled = true;

            using (var serverManager = new ServerManager())
            {
                var windowsAuthenticationSection = GetConfigurationSection(serverManager, website, IisWindowsAuthenticationSectionPath);
                if (windowsAuthenticationSection != null)
                {
                    var tokenCheckingElement = windowsAuthenticationSection.GetChildElement(IisExtendedProtectionTag);
                    if (tokenCheckingElement != null)
                    {
                        var tokenChecking = tokenCheckingElement.GetAttributeValue(IisTokenCheckingAttribute);

                        // A tokenChecking value of 0 means no token checking; any other value
                        // means extended protection is on.
                        disabled = (int)tokenChecking == 0;
                    }
                }
            }

            return disabled;
        }

        /// <summary>
        /// Determines whether the WebDAV is disabled.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the WebDAV is disabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWebDavDisabled()
        {
            // WebDAV counts as disabled when its registry flag is missing or anything other than
            // 1.
            return !IsRequiredModuleInstalled(IisComponentsRegistryPath, IisWebDavModuleName);
        }

        /// <summary>
        /// Determines whether the Windows Authentication KernelMode is enabled.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if Windows Authentication KernelMode is enabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWindowsAuthenticationKernelModeEnabled(string website)
        {
            if (!IsRequiredModuleInstalled(IisComponentsRegistryPath, IisWindowsAuthenticationModuleName))
            {
                return false;
            }

            var enabled = false;

            using (var serverManager = new ServerManager())
            {
                var useKernelModeAttribute = GetConfigurationSectionAttribute(serverManager, website, IisWindowsAuthenticationSectionPath, IisKernelModeAttribute);

                if (useKernelModeAttribute != null && useKernelModeAttribute.Value != null)
                {
                    enabled = (bool)useKernelModeAttribute.Value;
                }
            }

            return enabled;
        }

        /// <summary>
        /// Determines whether the Windows Authentication OverrideModeEffective is allowed.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if Windows Authentication OverrideModeEffective is allowed; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSiteOverrideModeAllowed(string website)
        {
            if (!IsRequiredModuleInstalled(IisComponentsRegistryPath, IisWindowsAuthenticationModuleName))
            {
                return false;
            }

            var overrideMode = false;

            using (var serverManager = new ServerManager())
            {
                var section = GetConfigurationSection(serverManager, website, IisWindowsAuthenticationSectionPath);

                if (section != null)
                {
                    // True only when the effective override mode for the section is Allow at the
                    // site level.
                    overrideMode = section.OverrideModeEffective == OverrideMode.Allow;
                }
            }

            return overrideMode;
        }

        /// <summary>
        /// Determines whether the required module is installed.
        /// </summary>
        /// <param name="iisRegSubcomponentsKey">The required module key.</param>
        /// <param name="iisModuleName">Module name.</param>
        /// <returns>
        /// <c>true</c> if the required module is installed; otherwise, <c>false</c>
        /// </returns>
        public static bool IsRequiredModuleInstalled(string iisRegSubcomponentsKey, string iisModuleName)
        {
            var installed = false;
            var keyValue = 0;

            // A module counts as installed only when its DWORD flag under the components key is
            // exactly 1.
            if (CommonUtilityHelper.GetRegistryValue<int>(RegistryHive.LocalMachine, string.Empty, iisRegSubcomponentsKey, iisModuleName, RegistryValueKind.DWord, out keyValue)
                && keyValue == 1)
            {
                installed = true;
            }

            return installed;
        }

        /// <summary>
        /// Determines whether the ASP.NET impersonation is enabled.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if ASP.NET impersonation is enabled; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIisAspNetImpersonationEnabled(string website)
        {
            var iisAspNetImpersonationEnabled = false;

            using (var serverManager = new ServerManager())
            {
                var configurationSection = GetConfigurationSection(serverManager, website, IisAspNetImpersonationSectionPath);

                if (configurationSection != null)
                {
                    try
                    {
                        // A COMException when reading the attribute leaves the result false.
                        var aspNetImpersonationAttribute = configurationSection.GetAttributeValue(IisAspNetImpersonationAttributeName);

                        if (aspNetImpersonationAttribute != null)
                        {
                            iisAspNetImpersonationEnabled = (bool)aspNetImpersonationAttribute;
                        }
                    }
                    catch (COMException)
                    {
                        // punt due to the attribute not found
                    }
                }
            }

            return iisAspNetImpersonationEnabled;
        }

        /// <summary>
        /// Determines whether the IIS Session State is configured.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// <c>true</c> if the IIS Session State is configured; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIisSessionStateConfigured(string website)
        {
            var isSessionStateConfigured = false;

            using (var serverManager = new ServerManager())
            {
                var configurationSection = GetConfigurationSection(serverManager, website, IisSessionStateSectionPath);

                if (configurationSection != null)
                {
                    try
                    {
                        var modeAttribute = configurationSection.GetAttributeValue(IisSessionStateModeAttributeName);
                        var cookielessAttribute = configurationSection.GetAttributeValue(IisSessionStateCookielessAttributeName);

                        // Both conditions are required: in-process session state and sessions
                        // tracked by cookies. A COMException during the read leaves the result
                        // false.
                        isSessionStateConfigured = modeAttribute != null && ((SessionStateMode)modeAttribute).Equals(SessionStateMode.InProc) &&
                                                   cookielessAttribute != null && ((HttpCookieMode)cookielessAttribute).Equals(HttpCookieMode.UseCookies);
                    }
                    catch (COMException)
                    {
                        // punt due to the attribute not found
                    }
                }
            }

            return isSessionStateConfigured;
        }

        /// <summary>
        /// Gets the Windows Authentication providers values.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <returns>
        /// The Windows Authentication providers values.
        /// </returns>
        private static List<object> GetWindowsAuthenticationProviders(string website)
        {
            var providersList = new List<object>();

            using (var serverManager = new ServerManager())
            {
                var windowsAuthenticationSection = GetConfigurationSection(serverManager, website, IisWindowsAuthenticationSectionPath);

                if (windowsAuthenticationSection != null)
                {
                    try
                    {
                        // Only "add" entries are counted, so removed or cleared providers are left
                        // out. Values come back as objects, and the callers look them up by string
                        // equality.
                        var providersValues = windowsAuthenticationSection.GetCollection(IisProvidersTag)
                                                                  .Where(el => el.Schema != null && el.Schema.Name == IisAddTag)
                                                                  .Select(el => el.GetAttributeValue(IisValueAttribute));

                        providersList = providersValues.ToList();
                    }
                    catch (COMException)
                    {
                        // punt due to providers not configured
                    }
                }
            }

            return providersList;
        }

        /// <summary>
        /// Gets the configuration section.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="website">The website.</param>
        /// <param name="configurationSectionPath">The configuration section path.</param>
        /// <returns>
        /// Configuration section or null in case it was not found.
        /// </returns>
        private static ConfigurationSection GetConfigurationSection(ServerManager serverManager, string website, string configurationSectionPath)
        {
            var section = default(ConfigurationSection);

            try
            {
                // GetWebConfiguration is called only for a site that exists, matched by exact
                // case-sensitive name; otherwise null is returned.
                if (serverManager.Sites.Any(site => site.Name == website))
                {
                    var configuration = serverManager.GetWebConfiguration(website);
                    section = configuration.GetSection(configurationSectionPath);
                }
            }
            catch (COMException)
            {
                // punt due to the section not found
            }
            catch (FileNotFoundException)
            {
                // punt due to the configuration section file not found
            }

            return section;
        }

        /// <summary>
        /// Gets the configuration section attribute.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="website">The website.</param>
        /// <param name="configurationSectionPath">The configuration section path.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns>
        /// Configuration section attribute or null.
        /// </returns>
        private static ConfigurationAttribute GetConfigurationSectionAttribute(ServerManager serverManager, string website, string configurationSectionPath, string attribute)
        {
            ConfigurationAttribute configurationAttribute = null;

            var configurationSection = GetConfigurationSection(serverManager, website, configurationSectionPath);

            if (configurationSection != null)
            {
                try
                {
                    // Errors while reading the attribute give null, so callers treat the setting
                    // as absent.
                    configurationAttribute = configurationSection.GetAttribute(attribute);
                }
                catch (COMException)
                {
                    // punt due to the attribute not found
                }
                catch (ArgumentNullException)
                {
                    // punt due to returned section is null
                }
            }

            return configurationAttribute;
        }
    }
}
