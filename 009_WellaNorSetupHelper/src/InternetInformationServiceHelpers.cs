/*
 * Prepares IIS and the Windows host for a set of web components and undoes that preparation later.
 * It reads IIS state, registry values, the local machine certificate store and active TCP
 * listeners. It creates and removes https bindings, application pools and applications through
 * ServerManager. It runs aspnet_regiis, appcmd and iisreset as child processes and rewrites XML
 * configuration files through ConfigurationFileSettingsHelpers. Each ServerManager-based method
 * opens its own ServerManager and commits inside one using block, so no IIS state carries over
 * between calls. Most public methods return a bool plus an out message, push progress to an
 * optional ConfigurationStatusHelpers and log to a VcacLogger that must be non-null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using WellaNor.Setup.Exceptions;
using WellaNor.Setup.Logger;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using Application = Microsoft.Web.Administration.Application;
using Binding = Microsoft.Web.Administration.Binding;
using Configuration = Microsoft.Web.Administration.Configuration;
using ConfigurationElement = Microsoft.Web.Administration.ConfigurationElement;
using ConfigurationElementCollection = Microsoft.Web.Administration.ConfigurationElementCollection;
using ConfigurationSection = Microsoft.Web.Administration.ConfigurationSection;

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// Contains IIS 7.0/7.5 helper methods for configuring website components
    /// </summary>
    public static class InternetInformationServiceHelpers
    {
        /// <summary>
        /// Removes https port binding from vCAC IIS website
        /// </summary>
        /// <param name="siteName">Specifies website name where install is configured</param>
        /// <param name="httpsPort">Specifies the https port</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <returns>true/false</returns>
        public static bool RemoveIisBinding(string siteName, string httpsPort, out string configMessage)
        {
            // The out message starts empty. If the site does not exist, the method returns true
            // with this empty message, because the block that sets a message runs only when the
            // site is found.
            configMessage = string.Empty;

            // Either empty argument fails at once, before a ServerManager is created, so a caller
            // can tell bad input from a missing binding by the message text.
            if (string.IsNullOrEmpty(siteName) ||
                string.IsNullOrEmpty(httpsPort))
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRemoveIisBindingText;
                return false;
            }

            // IIS binding information has the form address:port:host, where "*" stands for all
            // addresses and an empty host means no host header. For example, httpsPort "443" gives
            // "*:443:". A binding limited to one address or host header therefore never matches.
            string httpsBindingInformation = string.Format(System.Globalization.CultureInfo.InvariantCulture, "*:{0}:", httpsPort);
            // -1 marks "no matching binding". It is tested after the loop to choose between
            // removal and the warning path.
            int bindingIndex = -1;

            using (ServerManager iisManager = new ServerManager())
            {
                Site siteToRemoveBinding = null;

                // The code treats a null result from the Sites indexer as "no such site". That
                // case falls through to the final return true.
                siteToRemoveBinding = iisManager.Sites[siteName];

                if (siteToRemoveBinding != null)
                {
                    // Look for matching https port binding
                    foreach (Binding binding in siteToRemoveBinding.Bindings)
                    {
                        // The comparison is ordinal and case-sensitive, and the first binding with
                        // the exact string wins. Only its index is recorded here.
                        if (binding.BindingInformation == httpsBindingInformation)
                        {
                            // The index is kept and the loop is left before anything is removed,
                            // because RemoveAt on the collection being enumerated would break the
                            // foreach.
                            bindingIndex = siteToRemoveBinding.Bindings.IndexOf(binding);
                            break;
                        }
                    }

                    // Remove the https binding
                    if (bindingIndex != -1)
                    {
                        // Only ServerManagerException is caught. Any other exception from RemoveAt
                        // or CommitChanges propagates to the caller.
                        try
                        {
                            siteToRemoveBinding.Bindings.RemoveAt(bindingIndex);
                            // The binding is dropped from the in-memory collection first. It
                            // disappears from the IIS configuration only once CommitChanges writes
                            // it out.
                            iisManager.CommitChanges();
                            configMessage = ConfigurationHelperResource.ConfigurationToolApplicationRemoveIisBindingSuccessText;
                        }
                        catch (ServerManagerException ex)
                        {
                            // The exception text is put into the failure template, so the caller
                            // sees why IIS refused the change.
                            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationUnableToRemoveIisBindingTemplate, ex.Message);
                            return false;
                        }
                    }
                    else
                    {
                        // A site without the binding is a soft failure. The method returns false
                        // with a warning that names the binding string searched for, such as
                        // "*:443:".
                        configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationWarningBindingToRemoveNotExistTemplate, httpsBindingInformation);
                        return false;
                    }
                }
            }

            // True is returned both after a committed removal and when the site was not found at
            // all.
            return true;
        }

        /// <summary>
        /// Gets the list of available IIS websites
        /// </summary>
        /// <param name="foundIis">Specifies whether IIS was found on the system</param>
        /// <returns>Available websites list</returns>
        public static List<string> GetAvailableWebsites(bool foundIis)
        {
            // When IIS is reported missing, no ServerManager is opened and the result is an empty
            // list. The method never returns null.
            if (foundIis == true)
            {
                return GetAvailableWebsites();
            }

            return new List<string>();
        }

        /// <summary>
        /// Checks if IIS 7.0/7.5 was installed/enabled on the system
        /// </summary>
        /// <param name="iisRootKey">IIS root key</param>
        /// <param name="iisKeyValue">IIS key value</param>
        /// <returns>true/false</returns>
        public static bool IsIis7Installed(string iisRootKey, string iisKeyValue)
        {
            bool foundStatus = false;
            // statusValue stays 0 if the registry read fails. The method returns true only when
            // the DWORD is read from HKLM under iisRootKey and is at least 7. For example, 10
            // gives true and 6 gives false. A missing key or value gives false.
            int statusValue = 0;

            // Check if IIS was installed using Add/Remove programs registry value from the system's current hive
            if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, iisRootKey, iisKeyValue, RegistryValueKind.DWord, out statusValue) == true)
            {
                // At least IIS7 is required
                if (statusValue >= 7)
                {
                    foundStatus = true;
                }
            }

            return foundStatus;
        }

        /// <summary>
        /// Gets the list of available certificates using criteria of Friendly Name and Valid flags
        /// </summary>
        /// <param name="filterByFriendlyName">Specifies whether to filter using friendly name or use thumbprint</param>
        /// <returns>The list of friendly names</returns>
        public static List<string> GetAvailableCertificates(bool filterByFriendlyName = true)
        {
            // An empty list is returned when the store holds no certificate that is valid now.
            List<string> availableCertificates = new List<string>();
            
            // StoreName.My with LocalMachine is the machine's Personal store, the same store that
            // both ConfigureIisBinding overloads bind from.
            X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);

            // OpenExistingOnly makes Open throw rather than create the store if it does not exist.
            // Nothing in this method catches that, so the exception reaches the caller.
            certStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

            // FindByTimeValid with DateTime.Now keeps only certificates whose validity period
            // covers the current local time. Passing false for validOnly skips chain checks, so
            // self-signed and untrusted certificates are still listed.
            X509Certificate2Collection availCollection = certStore.Certificates.Find(
                X509FindType.FindByTimeValid, DateTime.Now, false);

            foreach (X509Certificate2 cert in availCollection)
            {
                // With friendly names, certificates without one are skipped and two certificates
                // sharing a name give duplicate entries. With thumbprints, every time-valid
                // certificate gives one entry.
                if (filterByFriendlyName == true)
                {
                    if (string.IsNullOrEmpty(cert.FriendlyName) == false)
                    {
                        availableCertificates.Add(cert.FriendlyName);
                    }
                }
                else
                {
                    availableCertificates.Add(cert.Thumbprint);
                }
            }

            return availableCertificates;
        }

        /// <summary>
        /// Gets friendly name certificate from certificate store
        /// </summary>
        /// <param name="certificateString">Specifies friendly name or thumbprint of certificate to find</param>
        /// <returns>Reference to certificate object</returns>
        public static X509Certificate2 GetCertificateFromStore(string certificateString)
        {
            // Null is the result for empty input and for no match. Callers must check it before
            // use.
            X509Certificate2 retCertificate = null;

            if (string.IsNullOrEmpty(certificateString))
            {
                return retCertificate;
            }

            X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);

            // The store is opened and searched the same way as in GetAvailableCertificates, so any
            // entry from that list, in either mode, can be found here.
            certStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

            X509Certificate2Collection availCollection = certStore.Certificates.Find(
                X509FindType.FindByTimeValid, DateTime.Now, false);

            // Look at the friendly name and thumbprint first
            foreach (X509Certificate2 cert in availCollection)
            {
                // Each certificate is tested by friendly name, then by thumbprint, both ordinal
                // and ignoring case. The first certificate in store order that matches either test
                // wins. For example, a thumbprint typed in lowercase still matches the uppercase
                // Thumbprint property.
                if (cert.FriendlyName.Equals(certificateString, StringComparison.OrdinalIgnoreCase) == true)
                {
                    retCertificate = cert;
                    break;
                }

                if (cert.Thumbprint.Equals(certificateString, StringComparison.OrdinalIgnoreCase) == true)
                {
                    retCertificate = cert;
                    break;
                }
            }

            // The returned certificate comes from the store's collection and keeps its private key
            // association, so it can be passed to the certificate-object overload of
            // ConfigureIisBinding.
            return retCertificate;
        }

        /// <summary>
        /// Checks if specified port is currently bound/occupied on the system
        /// </summary>
        /// <param name="port">Specifies the port to check</param>
        /// <returns>true/false</returns>
        public static bool IsPortBound(string port)
        {
            // The listener list is a snapshot taken at call time. A port freed or taken right
            // afterwards is not reflected.
            IPGlobalProperties globalProperties = IPGlobalProperties.GetIPGlobalProperties();

            // Update the list of TCP connections on the local computer.
            var tcpConnInfoArray = globalProperties.GetActiveTcpListeners();

            foreach (var info in tcpConnInfoArray)
            {
                // The string is converted inside the loop, so with no listeners it is never parsed
                // and the result is false. A non-numeric port throws FormatException here, and no
                // catch handles it.
                if (info.Port == Convert.ToInt32(port, System.Globalization.CultureInfo.InvariantCulture))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if application pool by specified name is found on the system
        /// </summary>
        /// <param name="poolName">Specifies the target application pool</param>
        /// <param name="configMessage">Specifies output config message</param>
        /// <returns>true/false</returns>
        public static bool IsApplicationPoolPresent(string poolName, out string configMessage)
        {
            // False can mean "not found" with an empty message, or "could not query IIS" with the
            // exception text in configMessage. Callers tell the two apart by the message.
            bool foundStatus = false;
            configMessage = string.Empty;

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    // Any stops at the first pool whose name equals poolName exactly, using the
                    // case-sensitive string == operator.
                    foundStatus = iisManager.ApplicationPools.Any(e => e.Name == poolName);
                }
            }
            catch (NullReferenceException ex)
            {
                configMessage = ex.Message;
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
            }

            return foundStatus;
        }

        /// <summary>
        /// Gets the physical path of virtual application
        /// </summary>
        /// <param name="siteName">Specifies web site hosting virtual application</param>
        /// <param name="appName">Specfies virtual application</param>
        /// <returns>The physical path to the virtual application</returns>
        public static string GetVirtualFolderPhysicalPath(string siteName, string appName)
        {
            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    // The site name is the IIS site name, such as "Default Web Site". A null
                    // lookup result is handled just below.
                    var webSite = iisManager.Sites[siteName];

                    if (webSite == null)
                    {
                        // A missing site is reported straight to the user through a message box,
                        // not through a return message. A caller only sees null.
                        CommonUtilities.ShowWindowsMessageBox(string.Format(System.Globalization.CultureInfo.InvariantCulture, Resource.WebSiteNotFoundInIIS, siteName), MessageBoxIcon.Error);
                        return null;
                    }

                    // Applications are keyed by path from the site root, so appName "Portal" is
                    // looked up as "/Portal".
                    var webApplication = webSite.Applications[string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}", appName)];

                    if (webApplication != null)
                    {
                        // The application's root virtual directory "/" holds the folder the
                        // application maps to. That folder is what this method returns.
                        return webApplication.VirtualDirectories["/"].PhysicalPath;
                    }
                }
            }
            catch (ServerManagerException ex)
            {
                // IIS errors are also shown in a message box and then fall through to return null.
                // The same null therefore covers a missing site, a missing application and a
                // failed query.
                CommonUtilities.ShowWindowsMessageBox(ex.Message, MessageBoxIcon.Error);
            }

            return null;
        }

        /// <summary>
        /// Checks if virtual application is found in IIS
        /// </summary>
        /// <param name="siteName">Specifies target web site</param>
        /// <param name="appName">Specifies target virtual application file</param>
        /// <param name="configMessage">Specifies configuration message status</param>
        /// <returns>true/false</returns>
        public static bool IsVirtualApplicationPresent(string siteName, string appName, out string configMessage)
        {
            // configMessage is filled only on a ServerManagerException. A missing site shows a
            // message box and returns false with an empty message.
            configMessage = string.Empty;

            try     
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    var webSite = iisManager.Sites[siteName];

                    if (webSite == null)
                    {
                        CommonUtilities.ShowWindowsMessageBox(string.Format(System.Globalization.CultureInfo.InvariantCulture, Resource.WebSiteNotFoundInIIS, siteName), MessageBoxIcon.Error);
                        return false;
                    }

                    // As in GetVirtualFolderPhysicalPath, the application key is "/" plus appName,
                    // such as "/Portal".
                    var webApplication = webSite.Applications[string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}", appName)];

                    // Equivalent to webApplication != null. True means the application exists
                    // under this exact site.
                    return webApplication == null ? false : true;
                }
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
                CommonUtilities.ShowWindowsMessageBox(ex.Message, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Configures IIS binding with friendly name certificate in https mode
        /// </summary>
        /// <param name="siteName">Specifies the target website</param>
        /// <param name="certName">Specifies the certificate name</param>
        /// <param name="httpsPort">Specifies the https port</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureIisBinding(string siteName, string certName, string httpsPort, out string configMessage, ConfigurationStatusHelpers configHelper)
        {
            // This overload picks the certificate by friendly name only. A thumbprint string will
            // not match here, unlike in GetCertificateFromStore.
            configMessage = string.Empty;

            // The binding is always for all addresses with no host header, such as "*:443:" for
            // port 443. RemoveIisBinding builds the same form to find it again.
            string httpsBindingInformation = string.Format(System.Globalization.CultureInfo.InvariantCulture, "*:{0}:", httpsPort);

            if (configHelper != null)
            {
                // The start message is pushed before any IIS or store work, so the status display
                // shows the attempt even if it fails.
                configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationStartedCreatingIISBindingTemplate, httpsBindingInformation));
            }

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    Site siteToAddBinding = null;
                    Binding newHttpsBinding = null;
                    X509Certificate2 certCompare = null;

                    // Find target site to add https binding
                    X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    // OpenExistingOnly alone opens the store read-only, since the ReadOnly flag is
                    // zero. Only the certificate hash and the store name are needed to create the
                    // binding.
                    certStore.Open(OpenFlags.OpenExistingOnly);
                    // As in GetAvailableCertificates, only certificates valid at the current time
                    // are candidates, and chain trust is not checked.
                    X509Certificate2Collection availCollection = certStore.Certificates.Find(
                        X509FindType.FindByTimeValid, DateTime.Now, false);

                    // Look at the friendly name first
                    foreach (X509Certificate2 cert in availCollection)
                    {
                        // The first time-valid certificate whose friendly name equals certName,
                        // ignoring case, is chosen. If two share the name, store order decides
                        // which one is bound.
                        if (cert.FriendlyName.Equals(certName, StringComparison.OrdinalIgnoreCase) == true)
                        {
                            certCompare = cert;
                            break;
                        }
                    }

                    // The site is looked up only after the certificate search. Both results are
                    // needed before anything is changed.
                    siteToAddBinding = iisManager.Sites[siteName];

                    // A missing site and a missing certificate lead to the same failure message,
                    // which names both the site and the certificate.
                    if ((siteToAddBinding != null) && (certCompare != null))
                    {
                        // Bindings.Add receives the certificate's hash bytes and the store name,
                        // which is "My" for this store. The protocol is then set to https on the
                        // new binding explicitly.
                        newHttpsBinding = siteToAddBinding.Bindings.Add(httpsBindingInformation, certCompare.GetCertHash(), certStore.Name);
                        newHttpsBinding.Protocol = "https";

                        certStore.Close();

                        // Nothing reaches the IIS configuration until CommitChanges. A failure
                        // here raises a ServerManagerException, which the catch below handles.
                        iisManager.CommitChanges();

                        if (configHelper != null)
                        {
                            configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationCompleteCreatingIISBindingTemplate, httpsBindingInformation));
                        }

                        // Returning from inside the using block still disposes the ServerManager.
                        return true;
                    }
                    else
                    {
                        // Build failure message
                        configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedBindingTemplate, siteName, certName);
                        // This branch changes nothing in IIS, so there is nothing to undo. The
                        // caller gets the site/certificate message while the status helper gets
                        // the generic binding failure text.
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingIISBindingTemplate, httpsBindingInformation));
                        }

                        return false;
                    }
                }
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
            }

            // After a ServerManagerException the caller receives the generic failure template for
            // this binding string, and the status helper gets the same text.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingIISBindingTemplate, httpsBindingInformation);
            if (configHelper != null)
            {
                configHelper.PushMessage(configMessage);
            }

            return false;
        }

        /// <summary>
        /// Configures IIS binding with certificate object in https mode
        /// </summary>
        /// <param name="siteName">Specifies the target web site</param>
        /// <param name="certificate">Specifies X509Certificate2 object</param>
        /// <param name="httpsPort">Specifies the https port</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureIisBinding(string siteName, X509Certificate2 certificate, string httpsPort, out string configMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper)
        {
            // Unlike the name-based overload, the certificate is given by the caller and is not
            // checked against the store or its validity period. It must be non-null, because its
            // hash is read unconditionally.
            configMessage = string.Empty;

            // Same all-addresses binding form as the name-based overload, such as "*:8443:" for
            // port 8443.
            string httpsBindingInformation = string.Format(System.Globalization.CultureInfo.InvariantCulture, "*:{0}:", httpsPort);

            if (configHelper != null)
            {
                // The start message is pushed before IIS is touched. The logger, unlike
                // configHelper, is used without a null check on every path.
                configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationStartedCreatingIISBindingTemplate, httpsBindingInformation));
            }

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    Site siteToAddBinding = null;
                    Binding newHttpsBinding = null;

                    // Find target site to add https binding
                    X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    // The store is opened read-only only so its Name can be passed with the hash.
                    // The certificate is assumed to be in the machine Personal store.
                    certStore.Open(OpenFlags.OpenExistingOnly);

                    // A null site is the only pre-check here. Certificate problems surface as
                    // exceptions from the later calls.
                    siteToAddBinding = iisManager.Sites[siteName];

                    if (siteToAddBinding != null)
                    {
                        // Bindings.Add takes the certificate's hash and the store name. The
                        // protocol is then set to https, as in the other overload.
                        newHttpsBinding = siteToAddBinding.Bindings.Add(httpsBindingInformation, certificate.GetCertHash(), certStore.Name);
                        newHttpsBinding.Protocol = "https";

                        certStore.Close();

                        // CommitChanges makes the new binding persistent. Success is then both
                        // pushed to the status helper and logged at INFO level.
                        iisManager.CommitChanges();

                        if (configHelper != null)
                        {
                            configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationCompleteCreatingIISBindingTemplate, httpsBindingInformation));
                        }

                        logger.LogConfigurationMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationCompleteCreatingIISBindingTemplate, httpsBindingInformation), CONFIG_OUTPUT_TYPE.INFO);

                        return true;
                    }
                    else
                    {
                        // Build failure message
                        configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedBindingTemplate, siteName, certificate.FriendlyName);
                        // On a missing site the warning names the site and the certificate's
                        // friendly name, which may be empty for a certificate without one.
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingIISBindingTemplate, httpsBindingInformation));
                        }

                        logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);

                        return false;
                    }
                }
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
            }

            // After a caught ServerManagerException the outgoing message is the generic binding
            // failure text. It is pushed and logged as a warning.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingIISBindingTemplate, httpsBindingInformation);
            if (configHelper != null)
            {
                configHelper.PushMessage(configMessage);
            }

            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);

            return false;
        }

        /// <summary>
        /// Configures application pool to host vCAC application
        /// </summary>
        /// <param name="poolName">specifies what pool target name</param>
        /// <param name="serviceDomainUser">Specifies service user to run assign to the application pool</param>
        /// <param name="serviceDomainUserPassword">Specifies service user password</param>
        /// <param name="configMessage">Specifies the output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureApplicationPool(string poolName, string serviceDomainUser, string serviceDomainUserPassword, out string configMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper)
        {
            // The pool is created under poolName, and the start message is pushed before IIS is
            // opened.
            configMessage = string.Empty;

            if (configHelper != null)
            {
                configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationStartedCreatingApplicationPoolTemplate, poolName));
            }

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    // The pool is added to the in-memory collection and configured before one
                    // CommitChanges, so nothing is written until the end of the block.
                    ApplicationPool newAppPool = iisManager.ApplicationPools.Add(poolName);

                    // The .NET runtime version comes from a resource string, not from the machine.
                    // The pool runs in Integrated pipeline mode and starts automatically.
                    newAppPool.ManagedRuntimeVersion = ConfigurationHelperResource.ConfigurationToolApplicationDotNetFrameworkVersion;
                    newAppPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                    newAppPool.AutoStart = true;

                    // SpecificUser makes the worker process run under serviceDomainUser. The
                    // password is stored in the pool's process model settings when the changes are
                    // committed.
                    newAppPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                    newAppPool.ProcessModel.UserName = serviceDomainUser;
                    newAppPool.ProcessModel.Password = serviceDomainUserPassword;

                    // A duplicate name or a rejected identity surfaces as a ServerManagerException
                    // from the calls above. It lands in the catch, and the method returns false.
                    iisManager.CommitChanges();

                    if (configHelper != null)
                    {
                        configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationCompleteCreatingApplicationPoolTemplate, poolName));
                    }

                    logger.LogConfigurationMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationCompleteCreatingApplicationPoolTemplate, poolName), CONFIG_OUTPUT_TYPE.INFO);
                }

                // Success is reported only after CommitChanges has returned and the using block
                // has disposed the ServerManager.
                return true;
            }
            catch (ServerManagerException ex)
            {
                // The IIS error text becomes configMessage and is logged below as a warning. The
                // status helper gets only the generic failure template.
                configMessage = ex.Message;
            }

            if (configHelper != null)
            {
                configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingApplicationPoolTemplate, poolName));
            }

            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);

            return false;
        }

        /// <summary>
        /// Configures virtual application and settings for vCAC application
        /// </summary>
        /// <param name="siteName">Specifies web site bin</param>
        /// <param name="appName">Specifies virtual application name (vCAC)</param>
        /// <param name="poolName">Specifies web pool name</param>
        /// <param name="physicalPath">Specifies physical installation path</param>
        /// <param name="defaultFile">Specifies vCAC default file</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureVirtualApplication(string siteName, string appName, string poolName, string physicalPath, string defaultFile, out string configMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper)
        {
            // Three private steps run in a fixed order, each opening its own ServerManager:
            // CreateApplication adds the application, CreateVirtualApplication looks that
            // application up and sets its pool, and CreateApplicationSettings writes location
            // settings for siteName/appName.
            configMessage = string.Empty;

            if (configHelper != null)
            {
                configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationStartedCreatingVirtualApplicationTemplate, appName));
            }

            // Setup the vCAC virtual application
            if (!CreateApplication(siteName, appName, physicalPath, out configMessage))
            {
                // If creating the application fails, nothing else runs. The step's message, such
                // as a site-not-found text or an IIS error, is logged as a warning.
                if (configHelper != null)
                {
                    configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingVirtualApplicationTemplate, appName));
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                // On success configMessage is usually the empty string set by the step, so an
                // empty INFO entry is logged.
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Assign virtual application to web app pool
            if (!CreateVirtualApplication(siteName, appName, poolName, physicalPath, out configMessage))
            {
                // This step needs the application created just before. A failure here leaves that
                // application in IIS, because earlier steps are not undone.
                if (configHelper != null)
                {
                    configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingVirtualApplicationTemplate, appName));
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Configure vCAC application default settings
            if (!CreateApplicationSettings(siteName, appName, defaultFile, out configMessage))
            {
                // Settings are written last because they are keyed by the site/application
                // location that now exists.
                if (configHelper != null)
                {
                    configHelper.PushMessage(string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationFailedCreatingVirtualApplicationTemplate, appName));
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // The final message replaces whatever the last step left in configMessage, so the
            // caller always gets the completion template on success.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationCompleteCreatingVirtualApplicationTemplate, appName);
            if (configHelper != null)
            {
                configHelper.PushMessage(configMessage);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Grants service user read access to IIS
        /// </summary>
        /// <param name="serviceUser">Specifies user who will be granted access to IIS root folder</param>
        /// <param name="configMessage">Specifies configuration status message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <param name="verbose">Specifies whether to show verbose</param>
        /// <returns>true/false</returns>
        public static bool GrantServiceUserIisAccess(string serviceUser, out string configMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper, bool verbose = false)
        {
            try
            {
                // configMessage is set inside the try. Every catch below assigns it again, so the
                // out parameter is assigned on all paths.
                configMessage = string.Empty;
                string filename = "aspnet_regiis.exe";
                // The folder holding aspnet_regiis.exe is resolved from the
                // "DotNet4FrameworkPathFull" app setting. If that yields nothing, the
                // "DotNet4FrameworkPathClient" setting is tried before giving up.
                string installFolder = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathFull"]);
                // Console tools write in the OEM code page of the current culture, such as 437 for
                // en-US. Decoding with it keeps non-ASCII output readable in the log.
                Encoding outputEncoding = Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage);

                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedGrantingIISAccessText);
                }
                
                if (string.IsNullOrEmpty(installFolder))
                {
                    // The second lookup runs only when the first returned null or empty. If both
                    // fail, the method returns false with the framework-not-found message.
                    installFolder = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathClient"]);

                    if (string.IsNullOrEmpty(installFolder))
                    {
                        configMessage = ConfigurationHelperResource.ConfigurationToolApplicationDotNetFrameworkNotFoundText;
                        logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                        return false;
                    }
                }

                // Refuse user names that would break out of the quoted argument
                if (!string.IsNullOrEmpty(serviceUser) && serviceUser.Contains("\""))
                {
                    // This check runs before any process is created, so a refused name never
                    // starts aspnet_regiis.
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationFailedGrantingIISAccessText;
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }

                // The full path is built from the resolved framework folder. A folder without
                // aspnet_regiis.exe makes Start throw a Win32Exception, which the catch below
                // handles.
                string fullPath = Path.Combine(installFolder, filename);

                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = fullPath;
                    proc.StartInfo.LoadUserProfile = true;
                    // UseShellExecute must be false for standard output to be redirected.
                    // CreateNoWindow keeps a console window from appearing. Standard error is not
                    // redirected, so it is not captured.
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    // Ensure we capture the right encoding
                    proc.StartInfo.StandardOutputEncoding = outputEncoding;

                    // Build set of arguments to execute
                    proc.StartInfo.Arguments = string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0} \"{1}\"", "-ga", serviceUser);

                    // The configured process is passed to CommonUtilities.NotifyTroubleshooter
                    // with the logger before it starts. Every StartInfo setting must be in place
                    // by this point.
                    CommonUtilities.NotifyTroubleshooter(proc, logger);

                    proc.Start();

                    string readline = string.Empty;

                    // All output is read to the end before waiting. Waiting first could block if
                    // the child filled the pipe buffer and stalled on a write nobody reads.
                    while (!proc.StandardOutput.EndOfStream)
                    {
                        readline = proc.StandardOutput.ReadLine();

                        // Every line goes to the log. It is shown in the status display only when
                        // verbose is set and a helper exists.
                        if ((verbose == true) && (configHelper != null))
                        {
                            configHelper.PushMessage(readline);
                        }

                        logger.LogConfigurationMessage(readline, CONFIG_OUTPUT_TYPE.INFO);
                    }

                    // End of output does not mean the process has exited, so it is waited for
                    // before its exit code is read.
                    proc.WaitForExit();
                    int exitCode = proc.ExitCode;

                    // A non-zero exit code only pushes the failure text. configMessage stays empty
                    // and no warning is logged on this path.
                    if (exitCode != 0)
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedGrantingIISAccessText);
                        }
                        
                        return false;
                    }
                    else
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteGrantingIISAccessText);
                        }
                        
                        return true;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException, Win32Exception and IOException come from starting the
                // process or reading its output. Each one leads to the shared failure path below
                // with the exception text.
                configMessage = ex.Message;
            }
            catch (Win32Exception ex)
            {
                configMessage = ex.Message;
            }
            catch (IOException ex)
            {
                configMessage = ex.Message;
            }

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedGrantingIISAccessText);
            }

            // Only exceptions and the early returns reach a warning log. A non-zero exit code
            // returns before this point.
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);

            return false;
        }

        /// <summary>
        /// Grants service user read access to RSA key container
        /// </summary>
        /// <param name="serviceUser">Specifies user who will be granted access to RSA folder</param>
        /// <param name="configMessage">Specifies configuration status message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <param name="verbose">Specifies whether to show verbose</param>
        /// <returns>true/false</returns>
        public static bool GrantServiceUserRsaKeyContainerAccess(string serviceUser, out string configMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper, bool verbose = false)
        {
            try
            {
                // Same structure as GrantServiceUserIisAccess, with the same framework path lookup
                // and OEM output decoding. Only the aspnet_regiis arguments and the status texts
                // differ.
                configMessage = string.Empty;
                string filename = "aspnet_regiis.exe";
                string installFolder = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathFull"]);
                Encoding outputEncoding = Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage);

                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedGrantingRsaAccessText);
                }

                if (string.IsNullOrEmpty(installFolder))
                {
                    // The client framework setting is the fallback. An empty result from both
                    // settings ends with the framework-not-found warning.
                    installFolder = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathClient"]);

                    if (string.IsNullOrEmpty(installFolder))
                    {
                        configMessage = ConfigurationHelperResource.ConfigurationToolApplicationDotNetFrameworkNotFoundText;
                        logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                        return false;
                    }
                }

                // Refuse user names that would break out of the quoted argument
                if (!string.IsNullOrEmpty(serviceUser) && serviceUser.Contains("\""))
                {
                    // A double quote in the user name would end the quoted argument early, so the
                    // method stops here with the RSA failure text.
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationFailedGrantingRsaAccessText;
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }

                // Both grant methods run the same aspnet_regiis.exe from the resolved framework
                // folder.
                string fullPath = Path.Combine(installFolder, filename);

                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = fullPath;
                    proc.StartInfo.LoadUserProfile = true;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    // Ensure we capture the right encoding
                    proc.StartInfo.StandardOutputEncoding = outputEncoding;

                    // Build set of arguments to execute
                    proc.StartInfo.Arguments = string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0} \"{1}\"", "-pa VCACKeyContainer", serviceUser);

                    // As in the IIS grant, NotifyTroubleshooter receives the fully configured
                    // process before Start.
                    CommonUtilities.NotifyTroubleshooter(proc, logger);

                    proc.Start();

                    string readline = string.Empty;

                    // The output is drained to the end before WaitForExit for the same reason as
                    // in the IIS grant: a full pipe buffer would otherwise stall the child.
                    while (!proc.StandardOutput.EndOfStream)
                    {
                        readline = proc.StandardOutput.ReadLine();

                        if ((verbose == true) && (configHelper != null))
                         {
                             configHelper.PushMessage(readline);
                         }

                        logger.LogConfigurationMessage(readline, CONFIG_OUTPUT_TYPE.INFO);
                    }

                    // Same ordering as the IIS access grant: all output is drained first, then the
                    // process is waited for before the exit code is read.
                    proc.WaitForExit();
                    int exitCode = proc.ExitCode;

                    // The exit code alone decides the result. A non-zero code returns false with
                    // an empty configMessage and only the status push.
                    if (exitCode != 0)
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedGrantingRsaAccessText);
                        }
                        
                        return false;
                    }
                    else
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteGrantingRsaAccessText);
                        }

                        return true;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                configMessage = ex.Message;
            }
            catch (Win32Exception ex)
            {
                configMessage = ex.Message;
            }
            catch (IOException ex)
            {
                configMessage = ex.Message;
            }

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedGrantingRsaAccessText);
            }

            // Reached only after one of the three caught exceptions. The exception text is logged
            // as a warning.
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
            
            return false;
        }

        /// <summary>
        /// Configures vCAC website web.config file
        /// </summary>
        /// <param name="installedPath">Specifies the installation path</param>
        /// <param name="logPath">Specifies the log path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="httpsPort">Specifies the HTTPS port</param>
        /// <param name="modelManagerHostname">Specifies model manager hostname</param>
        /// <param name="webFarmFlag">Specifies whether the installation is a Web farm</param>
        /// <param name="suppressCertificateMismatch">Specifies whether to suppress certificate validation</param>
        /// <param name="databaseInstance">Specifies database instance</param>
        /// <param name="sessionDatabaseName">Specifies session database name</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigurevCACWebConfigFile(string installedPath,
            string logPath,
            string configFileName,
            string httpsPort,
            string modelManagerHostname,
            bool webFarmFlag,
            bool suppressCertificateMismatch,
            string databaseInstance,
            string sessionDatabaseName,
            out string configMessage,
            VcacLogger logger,
            ConfigurationStatusHelpers configHelper)
        {
            // Every edit targets the same file, installedPath combined with configFileName. The
            // method stops at the first failed edit and returns false.
            configMessage = string.Empty;
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedWebsiteConfigFileUpdateText);
            }

            // Set up file name paths for logging
            string path = "configuration/loggingConfiguration/listeners";
            // The listener entries are located under configuration/loggingConfiguration/listeners
            // by name selector, and only their fileName attribute is rewritten.
            string attributeName = "fileName";

            Dictionary<string, string> updatedNodes = new Dictionary<string, string>();
            // Two listeners get separate files in logPath. For example, logPath "D:\Logs" gives
            // "D:\Logs\Web_Admin_All.log" and "D:\Logs\Web_Admin_Error.log".
            updatedNodes.Add("add[@name='LogFileListener']", Path.Combine(logPath, "Web_Admin_All.log"));
            updatedNodes.Add("add[@name='Error Log']", Path.Combine(logPath, "Web_Admin_Error.log"));

            foreach (KeyValuePair<string, string> node in updatedNodes)
            {
                // UpdateNodeAttributeValue fills configMessage on both success and failure. Each
                // success message is logged at INFO level as the loop goes on.
                if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, node.Key, attributeName, node.Value, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWebsiteConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                else
                {
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
                }
            }

            // Set up repository address
            path = "configuration/appSettings";
            // The appSettings entry is selected by its key attribute, and its value attribute is
            // overwritten.
            string key = "add[@key='repositoryAddress']";
            attributeName = "value";

            string newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/repository/", modelManagerHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWebsiteConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Certificate invalid?
            if (suppressCertificateMismatch)
            {
                // The system.net element and then its settings child are ensured before
                // servicePointManager is added beneath them, so the order of these calls matters.
                string basePath = "configuration";
                string nodeName = "system.net";
                // Success messages from the two AddNode calls are not logged. Only a failure
                // produces a warning and ends the method.
                if (!ConfigurationFileSettingsHelpers.AddNode(filePath, basePath, nodeName, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWebsiteConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }

                basePath = "configuration/system.net";
                nodeName = "settings";
                if (!ConfigurationFileSettingsHelpers.AddNode(filePath, basePath, nodeName, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWebsiteConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }

                string nodeNav = "configuration/system.net/settings";
                updatedNodes = new Dictionary<string, string>();
                // Both certificate-name and revocation-list checks are set to "false" as
                // attributes on the new servicePointManager element.
                updatedNodes.Add(@"checkCertificateName", "false");
                updatedNodes.Add(@"checkCertificateRevocationList", "false");
                nodeName = "servicePointManager";
                if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, nodeNav, nodeName, updatedNodes, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWebsiteConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                else
                {
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
                }
            }

            // Configure database session/cache
            if (webFarmFlag)
            {
                // Configure database instance/name location
                string connectionString = string.Empty;
                // The connection string comes from a resource template filled with
                // databaseInstance, then sessionDatabaseName. It is placed on sessionState
                // together with mode SQLServer and allowCustomSqlDatabase true.
                connectionString = string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigurationHelperResource.ConfigurationToolApplicationWebFarmWindowsAuthenticationDatabaseConnectionTemplate,
                    databaseInstance,
                    sessionDatabaseName);

                string nodeNav = "configuration/system.web";
                updatedNodes = new Dictionary<string, string>();
                updatedNodes.Add(@"mode", "SQLServer");
                updatedNodes.Add(@"allowCustomSqlDatabase", "true");
                updatedNodes.Add(@"sqlConnectionString", connectionString);
                string nodeName = "sessionState";
                // sessionState is added under configuration/system.web with all three attributes
                // in one call.
                if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, nodeNav, nodeName, updatedNodes, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWebsiteConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                else
                {
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
                }
            }

            // The success message names the full file path. The status helper gets a separate
            // completion text.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteWebsiteConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Configures vCAC Report website web.config file
        /// </summary>
        /// <param name="installedPath">Specifies the installation path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="httpsPort">Specifies the HTTPS port</param>
        /// <param name="modelManagerHostname">Specifies model manager hostname</param>
        /// <param name="databaseInstance">Specifies database instance</param>
        /// <param name="databaseName">Specifies database name</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigurevCACReportWebConfigFile(string installedPath,
            string configFileName,
            string httpsPort,
            string modelManagerHostname,
            string databaseInstance,
            string databaseName,
            out string configMessage,
            VcacLogger logger,
            ConfigurationStatusHelpers configHelper)
        {
            // This report site file needs only two edits, each stopping the method on failure.
            configMessage = string.Empty;
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedReportWebsiteConfigFileUpdateText);
            }     

            // Set up repository address
            string path = "configuration/appSettings";
            // The same repositoryAddress appSettings entry as in the main website file is
            // rewritten here.
            string key = "add[@key='repositoryAddress']";
            string attributeName = "value";

            string newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/repository/", modelManagerHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedReportWebsiteConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Set up database connection string
            path = "configuration/connectionStrings";
            // The connection string entry is selected by its name attribute, and its
            // connectionString attribute is replaced.
            key = "add[@name='vmpsDBConnectionString']";
            attributeName = "connectionString";

            // For example, instance "SQL01\INST" and database "Reports" give "Data
            // Source=SQL01\INST;Initial Catalog=Reports;Integrated Security=True;;". The trailing
            // double semicolon is part of the literal.
            newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                "Data Source={0};Initial Catalog={1};Integrated Security=True;;", databaseInstance, databaseName);
            
            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedReportWebsiteConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Success is logged with the file path, and the report-specific completion text is
            // pushed.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteReportWebsiteConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Configures Model Manager website web.config file
        /// </summary>
        /// <param name="installedPath">Specifies the installation path</param>
        /// <param name="logPath">Specifies the log path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="databaseInstance">Specifies database instance</param>
        /// <param name="databaseName">Specifies database name</param>
        /// <param name="azmanStoreType">Specifies AzMan store type</param>
        /// <param name="azmanConnectionString">Specifies AzMan connection string</param>
        /// <param name="configMessage">Specifies output config message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureModelManagerWebConfigFile(string installedPath,
            string logPath,
            string configFileName,
            string databaseInstance,
            string databaseName,
            string azmanStoreType,
            string azmanConnectionString,
            out string configMessage,
            VcacLogger logger,
            ConfigurationStatusHelpers configHelper)
        {
            // Every edit targets the configuration/repository element of the file at
            // installedPath\configFileName.
            configMessage = string.Empty;
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedModelManagerWebConfigFileUpdateText);
            }

            // Set up repository address
            string path = "configuration/repository";

            // Configure database instance/name location
            string key = string.Empty;
            // This UpdateNodeAttributeValue overload takes no key selector, so it sets an
            // attribute named by key directly on the repository element: first server, then
            // database.
            string value = string.Empty;

            key = "server";
            value = databaseInstance;
            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, value, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedModelManagerWebConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            key = "database";
            value = databaseName;
            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, value, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedModelManagerWebConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Ensure we delete the user/password combination
            key = "user";
            // The results of both DeleteAttribute calls are ignored, so a missing user or password
            // attribute does not stop the method. configMessage holds whatever the second call
            // left.
            ConfigurationFileSettingsHelpers.DeleteAttribute(filePath, path, key, out configMessage);
            key = "password";
            ConfigurationFileSettingsHelpers.DeleteAttribute(filePath, path, key, out configMessage);

            // Configure AzMan store depending upon install settings
            key = "store";
            // For MSSQL the store attribute is removed. For AD and XML it is set to
            // azmanConnectionString. Any other value, including null, leaves the store attribute
            // untouched and the method continues.
            switch (azmanStoreType)
            {
                case "MSSQL":
                    if (!ConfigurationFileSettingsHelpers.DeleteAttribute(filePath, path, key, out configMessage))
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedModelManagerWebConfigFileUpdateText);
                        }
                        logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                        return false;
                    }
                    break;
                case "AD":
                    if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, azmanConnectionString, out configMessage))
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedModelManagerWebConfigFileUpdateText); 
                        }
                        logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                        return false;
                    }
                    break;
                case "XML":
                    if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, azmanConnectionString, out configMessage))
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedModelManagerWebConfigFileUpdateText);
                        }
                        logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                        return false;
                    }
                    break;
            }

            // The INFO entry logs whatever configMessage the last call left: the store update or
            // delete, or the password delete when no case matched.
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            // Set up file name paths for logging
            path = "configuration/loggingConfiguration/listeners";
            // Only one listener, LogFileListener, is redirected to logPath\Repository.log.
            string attributeName1 = "fileName";

            Dictionary<string, string> updatedNodes = new Dictionary<string, string>();
            updatedNodes.Add("add[@name='LogFileListener']", Path.Combine(logPath, "Repository.log"));

            foreach (KeyValuePair<string, string> node in updatedNodes)
            {
                if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, node.Key, attributeName1, node.Value, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedModelManagerWebConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                else
                {
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
                }
            }

            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteModelManagerWebConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Configures Model Manager web service repo util web.config file
        /// </summary>
        /// <param name="installedPath">Specifies the installation path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="httpsPort">Specifies the HTTPS port</param>
        /// <param name="modelManagerHostname">Specifies model manager hostname</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureModelManagerDataRepoUtilConfigFile(string installedPath,
            string configFileName, 
            string httpsPort,
            string modelManagerHostname,
            out string configMessage, 
            VcacLogger logger, 
            ConfigurationStatusHelpers configHelper)
        {
            // Only the repositoryAddress entry of the file at installedPath\configFileName is
            // rewritten.
            configMessage = string.Empty;
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedRepoUtilConfigFileUpdateText);
            }

            // Set up repository address
            string path = "configuration/appSettings";
            string key = "add[@key='repositoryAddress']";
            string attributeName = "value";

            string newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/repository/", modelManagerHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepoUtilConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // On success the message names the updated file, and the repo-util completion text is
            // pushed.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteRepoUtilConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Configures Manager Service config file
        /// </summary>
        /// <param name="installedPath">Specifies the installation path</param>
        /// <param name="logPath">Specifies the log path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="httpsPort">Specifies the HTTPS port</param>
        /// <param name="modelManagerHostname">Specifies the model manager hostname</param>
        /// <param name="managerServiceHostname">Specifies the manager service hostname</param>
        /// <param name="databaseInstance">Specifies database instance</param>
        /// <param name="databaseName">Specifies database name</param>
        /// <param name="azmanConnectionString">Specifies AzMan DB connection string</param>
        /// <param name="vmpsPort">Specifies the VMPS port</param>
        /// <param name="vmps2Port">Specifies the VMPS2 port</param>
        /// <param name="vmps2MexPort">Specifies the VMP2 mex port</param>
        /// <param name="vmpsApprovalServicePort">Specifies the VMPS approval service port</param>
        /// <param name="pluginsPath">Specifies the plugins path</param>
        /// <param name="externalWorkflowPath">Specifies the external workflow path</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureManagerServiceConfigFile(string installedPath, 
            string logPath,
            string configFileName,
            string httpsPort,
            string modelManagerHostname,
            string managerServiceHostname,
            string databaseInstance,
            string databaseName,
            string azmanConnectionString,
            string vmpsPort,
            string vmps2Port,
            string vmps2MexPort,
            string vmpsApprovalServicePort,
            string pluginsPath,
            string externalWorkflowPath,
            out string configMessage, 
            VcacLogger logger,
            ConfigurationStatusHelpers configHelper)
        {
            // A long series of edits runs in a fixed order against one file. The first failure
            // returns false, and each step uses the failure text for this file.
            configMessage = string.Empty;
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedManagerServiceConfigFileUpdateText);
            }

            // Set up remote Model Manager web service address
            string path = "configuration/appSettings";
            // First, the repositoryAddress entry is pointed at the model manager host and https
            // port.
            string key = "add[@key='repositoryAddress']";
            string attributeName = "value";

            string newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/repository/", modelManagerHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Update https bindings
            string basePath = "configuration/system.serviceModel/bindings/basicHttpBinding";
            // The binding selector picks the basicHttpBinding element named ProxyAgentBinding, and
            // a security child with mode "Transport" is added to it.
            string nodeName = "binding[@name='ProxyAgentBinding']";
            Dictionary<string, string> updatedNodes = new Dictionary<string, string>();
            updatedNodes.Add(@"mode", "Transport");
            string nodeAttribute = "security";

            // This overload receives the base path, the binding selector, the child element name
            // and the attribute map. The security element must exist before the next step adds
            // transport beneath it.
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // The dictionary is cleared and refilled before each call, so every call gets only its
            // own attributes.
            nodeName = "binding[@name='ProxyAgentBinding']/security";
            updatedNodes.Clear();
            updatedNodes.Add(@"clientCredentialType", "None");
            nodeAttribute = "transport";
            // The transport element is added under the binding's security element just created,
            // with clientCredentialType "None".
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }   
            
            basePath = "configuration/system.serviceModel/bindings/basicHttpBinding";
            // ProvisionServiceBinding gets the same two steps as ProxyAgentBinding: security with
            // mode Transport, then transport with no client credentials.
            nodeName = "binding[@name='ProvisionServiceBinding']";
            updatedNodes.Clear();
            updatedNodes.Add(@"mode", "Transport");
            nodeAttribute = "security";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }  

            nodeName = "binding[@name='ProvisionServiceBinding']/security";
            updatedNodes.Clear();
            updatedNodes.Add(@"clientCredentialType", "None");
            nodeAttribute = "transport";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }  

            basePath = "configuration/system.serviceModel/bindings/basicHttpBinding";
            nodeName = "binding[@name='VrmApprovalServiceBinding']";
            updatedNodes.Clear();
            // The readerQuotas child of VrmApprovalServiceBinding gets five limits: depth 32,
            // string content 8192, array 16384, bytes per read 4096 and name table 16384.
            updatedNodes.Add(@"maxDepth", "32");
            updatedNodes.Add(@"maxStringContentLength", "8192");
            updatedNodes.Add(@"maxArrayLength", "16384");
            updatedNodes.Add(@"maxBytesPerRead", "4096");
            updatedNodes.Add(@"maxNameTableCharCount", "16384");
            nodeAttribute = "readerQuotas";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }   
            
            basePath = "configuration/system.serviceModel/bindings/basicHttpBinding";
            nodeName = "binding[@name='VrmApprovalServiceBinding']";
            updatedNodes.Clear();
            // VrmApprovalServiceBinding then gets a security element with mode Transport, which
            // the next two steps extend.
            updatedNodes.Add(@"mode", "Transport");
            nodeAttribute = "security";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }  

            nodeName = "binding[@name='VrmApprovalServiceBinding']/security";
            updatedNodes.Clear();
            updatedNodes.Add(@"clientCredentialType", "None");
            updatedNodes.Add(@"proxyCredentialType", "None");
            // The transport element of VrmApprovalServiceBinding gets no client or proxy
            // credentials and an empty realm attribute.
            updatedNodes.Add(@"realm", string.Empty);
            nodeAttribute = "transport";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }  

            nodeName = "binding[@name='VrmApprovalServiceBinding']/security";
            updatedNodes.Clear();
            // A message element is added as well, with UserName client credentials and the Default
            // algorithm suite.
            updatedNodes.Add(@"clientCredentialType", "UserName");
            updatedNodes.Add(@"algorithmSuite", "Default");
            nodeAttribute = "message";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }              

            // Update VMPS Approval Service endpoint to https
            string nodeNav = "configuration/system.serviceModel/bindings/basicHttpBinding/binding[@name='VrmApprovalServiceEndPoint']/security";
            // This overload takes a full path to one element and sets its mode attribute. Here
            // that is the security element of the binding named VrmApprovalServiceEndPoint.
            string nodeAttr = "mode";
            string nodeValue = "Transport";
            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, nodeNav, nodeAttr, nodeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }   
        
            basePath = "configuration/system.serviceModel/bindings/basicHttpBinding";
            updatedNodes.Clear();
            // The TaskDispatcherBinding element itself is created first, as a binding element with
            // only a name attribute. The next steps find it by that name.
            updatedNodes.Add(@"name", "TaskDispatcherBinding");
            nodeAttribute = "binding";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }   
            
            // Once the binding exists, it gets security mode Transport and then a transport child
            // with no client credentials, in the same pattern as the other bindings.
            nodeName = "binding[@name='TaskDispatcherBinding']";
            updatedNodes.Clear();
            updatedNodes.Add(@"mode", "Transport");
            nodeAttribute = "security";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }  

            nodeName = "binding[@name='TaskDispatcherBinding']/security";
            updatedNodes.Clear();
            updatedNodes.Add(@"clientCredentialType", "None");
            nodeAttribute = "transport";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, basePath, nodeName, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }   
            
            // The endpoint of the TaskDispatcherServiceHost service gets
            // bindingConfiguration="TaskDispatcherBinding", tying it to the binding built above.
            // The success message is not logged.
            string nodeRef = "bindingConfiguration";
            string nodeValueRef = "TaskDispatcherBinding";
            string nodeNavPath = "configuration/system.serviceModel/services/service[@name = 'WellaNor.Common.Tasks.TaskDispatcherServiceHost']/endpoint";
            if (!ConfigurationFileSettingsHelpers.AddAttributeNameValue(filePath, nodeNavPath, nodeRef, nodeValueRef, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }

            // The serviceMetadata element of ProxyAgentServiceBehavior is deleted first, so the
            // behavior ends with only the serviceMetadata element added next.
            nodeNavPath = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name = 'ProxyAgentServiceBehavior']/serviceMetadata";
            if (!ConfigurationFileSettingsHelpers.DeleteNode(filePath, nodeNavPath, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }

            nodeNavPath = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name = 'ProxyAgentServiceBehavior']";
            updatedNodes.Clear();
            updatedNodes.Add(@"httpsGetUrl", string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VMPS2", managerServiceHostname, httpsPort));
            updatedNodes.Add(@"httpsGetEnabled", "true");
            nodeAttribute = "serviceMetadata";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, nodeNavPath, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // ProvisionServiceBehavior gets the same delete-then-add treatment, with its metadata
            // URL ending in /VMPSProvision.
            nodeNavPath = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name = 'ProvisionServiceBehavior']/serviceMetadata";
            if (!ConfigurationFileSettingsHelpers.DeleteNode(filePath, nodeNavPath, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }

            nodeNavPath = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name = 'ProvisionServiceBehavior']";
            updatedNodes.Clear();
            updatedNodes.Add(@"httpsGetUrl", string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VMPSProvision", managerServiceHostname, httpsPort));
            updatedNodes.Add(@"httpsGetEnabled", "true");
            nodeAttribute = "serviceMetadata";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, nodeNavPath, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // ApprovalServiceBehavior's serviceMetadata is replaced by one that sets only
            // httpsGetEnabled, with no explicit URL.
            nodeNavPath = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name = 'ApprovalServiceBehavior']/serviceMetadata";
            if (!ConfigurationFileSettingsHelpers.DeleteNode(filePath, nodeNavPath, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }

            nodeNavPath = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name = 'ApprovalServiceBehavior']";
            updatedNodes.Clear();
            updatedNodes.Add(@"httpsGetEnabled", "true");
            nodeAttribute = "serviceMetadata";
            if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, nodeNavPath, nodeAttribute, updatedNodes, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Set up file name paths for logging
            path = "configuration/loggingConfiguration/listeners";
            // Eight listener entries are redirected by name to files in logPath. For example,
            // 'Error Log File' becomes logPath\Error.log.
            attributeName = "fileName";

            updatedNodes = new Dictionary<string, string>();
            updatedNodes.Add("add[@name='Debug Log File']", Path.Combine(logPath, "Debug.log"));
            updatedNodes.Add("add[@name='Error Log File']", Path.Combine(logPath, "Error.log"));
            updatedNodes.Add("add[@name='Warning Log File']", Path.Combine(logPath, "Warning.log"));
            updatedNodes.Add("add[@name='Info Log File']", Path.Combine(logPath, "Info.log"));
            updatedNodes.Add("add[@name='Missing Machines Log File']", Path.Combine(logPath, "MissingMachines.log"));
            updatedNodes.Add("add[@name='Unregistered Machines Log File']", Path.Combine(logPath, "UnregisteredMachines.log"));
            updatedNodes.Add("add[@name='Trace Log File']", Path.Combine(logPath, "Trace.log"));
            updatedNodes.Add("add[@name='All Log File']", Path.Combine(logPath, "All.log"));

            foreach (KeyValuePair<string, string> node in updatedNodes)
            {
                // Success messages inside this loop are not logged individually. Only the last one
                // is logged after the loop.
                if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, node.Key, attributeName, node.Value, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
            }

            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            // Set up VMPS database connection string
            path = "configuration/connectionStrings";
            // The connection string named VMPS2 is replaced.
            key = "add[@name='VMPS2']";
            attributeName = "connectionString";

            // For example, instance "SQL01" and database "Main" give "Data Source=SQL01;Initial
            // Catalog=Main;Integrated Security=True;..." followed by the literal timeout and
            // pooling options.
            newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Data Source={0};Initial Catalog={1};Integrated Security=True;MultipleActiveResultSets=True;Connect Timeout=200; pooling=True; Max Pool Size=200", 
                databaseInstance, databaseName);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Set up Cache service location
            string serviceNavPath = "configuration/serviceConfiguration";
            string attribute = "serviceUri";
            string atributeValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VMPS", managerServiceHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            attribute = "authorizationStore";
            // authorizationStore takes azmanConnectionString exactly as given, with no formatting.
            atributeValue = azmanConnectionString;

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }  
            
            attribute = "connectionString";
            // connectionString on serviceConfiguration gets the same full string as the VMPS2
            // entry, including the timeout and pool settings.
            atributeValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                "Data Source={0};Initial Catalog={1};Integrated Security=True;MultipleActiveResultSets=True;Connect Timeout=200; pooling=True; Max Pool Size=200", databaseInstance, databaseName);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }   
            
            attribute = "connectionStringConfig";
            // connectionStringConfig is shorter: only data source, catalog, integrated security
            // and MultipleActiveResultSets, with no timeout or pooling options.
            atributeValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                "Data Source={0};Initial Catalog={1};Integrated Security=True;MultipleActiveResultSets=True", databaseInstance, databaseName);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }   
            
            serviceNavPath = "configuration/externalWorkflowConfigurationSection";
            attribute = "FolderName";
            // FolderName on externalWorkflowConfigurationSection and, next, PluginsDirectory on
            // pluginsConfigurationSection take the caller's paths unchanged.
            atributeValue = externalWorkflowPath;

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            serviceNavPath = "configuration/pluginsConfigurationSection";
            attribute = "PluginsDirectory";
            atributeValue = pluginsPath;

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Set up VMPS Approval service location
            serviceNavPath = "configuration/system.serviceModel/services/service/host/baseAddresses/add";
            attribute = "baseAddress";
            atributeValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VrmApprovalService", managerServiceHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            serviceNavPath = "configuration/system.serviceModel/client/endpoint";
            // The client endpoint address is set to the same approval service URL as the base
            // address above.
            attribute = "address";
            atributeValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VrmApprovalService", managerServiceHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, serviceNavPath, attribute, atributeValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            path = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior";
            key = "serviceMetadata[@httpGetUrl='http://localhost/VMPSProvision']";
            attributeName = "httpGetUrl";

            newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://{0}:{1}/VMPSProvision", managerServiceHostname, vmps2Port);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            path = "configuration/system.serviceModel/behaviors/serviceBehaviors/behavior";
            key = "serviceMetadata[@httpGetUrl='http://localhost/VMPS2']";
            attributeName = "httpGetUrl";

            newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VMPS2", managerServiceHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            path = "configuration/system.serviceModel/services/service";
            // Service endpoints are found by their old localhost address and rewritten to the
            // https form.
            key = "endpoint[@address='http://localhost/VMPS2']";
            attributeName = "address";

            newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VMPS2", managerServiceHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            path = "configuration/system.serviceModel/services/service";
            key = "endpoint[@address='http://localhost:9001/VMPS2/mex']";
            attributeName = "address";

            newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}:{1}/VMPS2/mex", managerServiceHostname, httpsPort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Change the outbound https/mex flags
            key = "endpoint[@binding='mexHttpBinding']";
            // The path still points at configuration/system.serviceModel/services/service from the
            // previous step. Endpoints using mexHttpBinding are switched to mexHttpsBinding so
            // metadata is served over https.
            attributeName = "binding";

            newValue = "mexHttpsBinding";

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Reaching this point means every edit above succeeded. The message names the full
            // file path.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteManagerServiceConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Configures web application interface website web.config file
        /// </summary>
        /// <param name="installedPath">Specifies the installation path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="modelManagerHostnamePort">Specifies model manager hostname and port</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureWebApplicationInterfaceConfigFile(string installedPath,
            string configFileName,
            string modelManagerHostnamePort,
            out string configMessage,
            VcacLogger logger,
            ConfigurationStatusHelpers configHelper)
        {
            // A single edit runs against installedPath\configFileName.
            configMessage = string.Empty;
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedWapiConfigFileUpdateText);
            }

            // Set up repository address
            string path = "configuration/appSettings";
            string key = "add[@key='repositoryAddress']";
            string attributeName = "value";

            string newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}/repository/", modelManagerHostnamePort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWapiConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // On success the completion text is pushed and the file path is logged.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteWapiConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Configures Self Service Portal website web.config file
        /// </summary>
        /// <param name="installedPath">Specifies the installation path</param>
        /// <param name="logPath">Specifies the log path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="modelManagerHostnamePort">Specifies model manager hostname and port</param>
        /// <param name="suppressCertificateMismatch">Specifies whether to suppress certificate validation</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureSelfServicePortalConfigFile(string installedPath, 
            string logPath,
            string configFileName, 
            string modelManagerHostnamePort, 
            bool suppressCertificateMismatch,
            out string configMessage, 
            VcacLogger logger, 
            ConfigurationStatusHelpers configHelper)
        {
            // The repository address, the optional certificate-check settings and six log
            // listeners are edited in that order. Each failure returns false.
            configMessage = string.Empty;
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedSelfServiceConfigFileUpdateText);
            }

            // Set up repository address
            string path = "configuration/appSettings";
            string key = "add[@key='repositoryAddress']";
            string attributeName = "value";

            // As in ConfigureWebApplicationInterfaceConfigFile, host and port arrive as one value,
            // such as "mm01:443".
            string newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}/repository/", modelManagerHostnamePort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedSelfServiceConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            // Certificate invalid?
            if (suppressCertificateMismatch)
            {
                // The same three-step system.net / settings / servicePointManager sequence as in
                // the main website file, run only when suppressCertificateMismatch is true.
                string basePath = "configuration";
                string nodeName = "system.net";
                if (!ConfigurationFileSettingsHelpers.AddNode(filePath, basePath, nodeName, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedSelfServiceConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                
                basePath = "configuration/system.net";
                nodeName = "settings";
                if (!ConfigurationFileSettingsHelpers.AddNode(filePath, basePath, nodeName, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedSelfServiceConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                
                // The two certificate checks are written as "false" attributes on the new
                // servicePointManager element.
                string nodeNav = "configuration/system.net/settings";
                Dictionary<string, string> updatedNodes = new Dictionary<string, string>();
                updatedNodes.Add(@"checkCertificateName", "false");
                updatedNodes.Add(@"checkCertificateRevocationList", "false");
                nodeName = "servicePointManager";
                if (!ConfigurationFileSettingsHelpers.AddNodeWithAttributeNameValue(filePath, nodeNav, nodeName, updatedNodes, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedSelfServiceConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                else
                {
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
                }
            }

            // Set up file name paths for logging
            path = "configuration/loggingConfiguration/listeners";
            // Six listeners are redirected to files in logPath, such as logPath\Trace.log for
            // 'Trace Log File'.
            string attributeName1 = "fileName";

            Dictionary<string, string> updatedNodes1 = new Dictionary<string, string>();
            updatedNodes1.Add("add[@name='Debug Log File']", Path.Combine(logPath, "Debug.log"));
            updatedNodes1.Add("add[@name='Error Log File']", Path.Combine(logPath, "Error.log"));
            updatedNodes1.Add("add[@name='Warning Log File']", Path.Combine(logPath, "Warning.log"));
            updatedNodes1.Add("add[@name='Info Log File']", Path.Combine(logPath, "Info.log"));
            updatedNodes1.Add("add[@name='Trace Log File']", Path.Combine(logPath, "Trace.log"));
            updatedNodes1.Add("add[@name='All Log File']", Path.Combine(logPath, "All.log"));

            foreach (KeyValuePair<string, string> node in updatedNodes1)
            {
                // Each success message in this loop is logged at INFO level. The first failure
                // logs a warning and returns false.
                if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, node.Key, attributeName1, node.Value, out configMessage))
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedWebsiteConfigFileUpdateText);
                    }
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                    return false;
                }
                else
                {
                    logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
                }
            }

            // The message names the updated file path, and the self-service completion text is
            // pushed.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteSelfServiceConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Configures DataRepoUtil config file
        /// </summary>
        /// <param name="installedPath">Specifies the RepoUtil install path</param>
        /// <param name="configFileName">Specifies the web.config file name</param>
        /// <param name="modelManagerHostnamePort">Specifies model manager hostname and port</param>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies configuration status helper instance</param>
        /// <returns>true/false</returns>
        public static bool ConfigureRepoUtilConfigFile(string installedPath, 
            string configFileName, 
            string modelManagerHostnamePort, 
            out string configMessage, 
            VcacLogger logger, 
            ConfigurationStatusHelpers configHelper)
        {
            configMessage = string.Empty;
            // Only the repositoryAddress entry is rewritten, using the combined host:port value.
            string filePath = Path.Combine(installedPath, configFileName);

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedRepoUtilConfigFileUpdateText);
            }

            // Set up repository address
            string path = "configuration/appSettings";
            string key = "add[@key='repositoryAddress']";
            string attributeName = "value";

            string newValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "https://{0}/repository/", modelManagerHostnamePort);

            if (!ConfigurationFileSettingsHelpers.UpdateNodeAttributeValue(filePath, path, key, attributeName, newValue, out configMessage))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepoUtilConfigFileUpdateText);
                }
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);
                return false;
            }
            else
            {
                logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);
            }

            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededUpdatedConfigurationFileTemplate, filePath);
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteRepoUtilConfigFileUpdateText);
            }
            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.INFO);

            return true;
        }

        /// <summary>
        /// Removes vCAC remote website configuration
        /// </summary>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <returns>true/false</returns>
        public static bool RemoveWapiWebsiteConfiguration(out string configMessage)
        {
            configMessage = string.Empty;
            string selectedWebsite = string.Empty;
            // The registry root comes from the "WapiInstallRootKey" app setting. The feature
            // subkey is that root combined with the enum member's name, so root "Software\Root"
            // gives "Software\Root\WAPI".
            string installRootKeyValue = ConfigurationManager.AppSettings["WapiInstallRootKey"];
            int configuredSetting = 0;

            // A ConfiguredStatus value other than 1 means nothing was set up, so the method
            // returns true with an informational message. Failing to read the value at all is an
            // error.
            if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(WAPI_FEATURE), WAPI_FEATURE.WAPI)), "ConfiguredStatus", RegistryValueKind.DWord, out configuredSetting))
            {
                if (configuredSetting != 1)
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoWebsiteNotConfiguredText;
                    return true;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveConfiguredStatusFromRegistryText;
                return false;
            }

            // The site name is read from the same subkey and must be non-empty before anything in
            // IIS is removed.
            if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(WAPI_FEATURE), WAPI_FEATURE.WAPI)), "WebsiteName", RegistryValueKind.String, out selectedWebsite))
            {
                if (string.IsNullOrEmpty(selectedWebsite))
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationEmptyWebsiteNameText;
                    return false;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveWebsiteFromRegistryText;
                return false;
            }

            // Remove both website virtual application and app pool
            string appName = WapiConfigurationProperties.GetInstallPropertyValue(WAPI_PROPERTY.WEBSITE_WAPI_APP_NAME);
            // The application and pool names come from install properties, not from the registry.
            string poolName = WapiConfigurationProperties.GetInstallPropertyValue(WAPI_PROPERTY.WEBSITE_WAPI_APP_POOL_NAME);

            // The application is removed before the pool it runs in. Both removals treat an
            // already missing item as success.
            if (!RemoveVirtualApplication(selectedWebsite, appName, out configMessage))
            {
                return false;
            }

            if (!RemoveApplicationPool(poolName, out configMessage))
            {
                return false;
            }

            // The success message names both the application and the pool.
            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededRemovedVirtualApplicationAndPoolTemplate, appName, poolName);

            return true;
        }

        /// <summary>
        /// Removes Self Service Portal remote website configuration
        /// </summary>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <returns>true/false</returns>
        public static bool RemoveSelfServiceWebsiteConfiguration(out string configMessage)
        {
            configMessage = string.Empty;
            string selectedWebsite = string.Empty;
            // Same sequence as the other removal methods, using the "SelfServiceInstallRootKey"
            // setting and the SelfService feature subkey.
            string installRootKeyValue = ConfigurationManager.AppSettings["SelfServiceInstallRootKey"];
            int configuredSetting = 0;

            // Need to get the selected IIS site from the vCAC registry
            if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(SELFSERVICE_FEATURE), SELFSERVICE_FEATURE.SelfService)), "ConfiguredStatus", RegistryValueKind.DWord, out configuredSetting))
            {
                // Only a stored value of 1 leads on to removal. Any other value returns true with
                // the self-service not-configured message.
                if (configuredSetting != 1)
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoSelfServiceWebsiteNotConfiguredText;
                    return true;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveConfiguredStatusFromRegistryText;
                return false;
            }

            if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(SELFSERVICE_FEATURE), SELFSERVICE_FEATURE.SelfService)), "WebsiteName", RegistryValueKind.String, out selectedWebsite))
            {
                // An empty WebsiteName fails even though the value exists, because removal needs a
                // site to search.
                if (string.IsNullOrEmpty(selectedWebsite))
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationEmptyWebsiteNameText;
                    return false;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveWebsiteFromRegistryText;
                return false;
            }

            // Remove both website virtual application and app pool
            string appName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppName);
            string poolName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppPoolName);

            // Application first, then pool. A failure in either returns false with that step's
            // message.
            if (!RemoveVirtualApplication(selectedWebsite, appName, out configMessage))
            {
                return false;
            }

            if (!RemoveApplicationPool(poolName, out configMessage))
            {
                return false;
            }

            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededRemovedVirtualApplicationAndPoolTemplate, appName, poolName);

            return true;
        }

        /// <summary>
        /// Removes vCAC website configuration
        /// </summary>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <returns>true/false</returns>
        public static bool RemoveWebsiteConfiguration(out string configMessage)
        {
            configMessage = string.Empty;
            string selectedWebsite = string.Empty;
            // The main website uses the "VcacInstallRootKey" setting with the Website feature
            // subkey.
            string installRootKeyValue = ConfigurationManager.AppSettings["VcacInstallRootKey"];
            int configuredSetting = 0;

            // Need to get the selected IIS site from the vCAC registry
            if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(FEATURE), FEATURE.Website)), "ConfiguredStatus", RegistryValueKind.DWord, out configuredSetting))
            {
                // A ConfiguredStatus other than 1 returns true without touching IIS.
                if (configuredSetting != 1)
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoWebsiteNotConfiguredText;
                    return true;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveConfiguredStatusFromRegistryText;
                return false;
            }

            if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(FEATURE), FEATURE.Website)), "WebsiteName", RegistryValueKind.String, out selectedWebsite))
            {
                if (string.IsNullOrEmpty(selectedWebsite))
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationEmptyWebsiteNameText;
                    return false;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveWebsiteFromRegistryText;
                return false;
            }

            // Remove both website virtual application and app pool
            string appName = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.WEBSITE_CONSOLE_APP_NAME);
            string poolName = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.WEBSITE_CONSOLE_APP_POOL_NAME);

            // The application and pool names come from the console install properties. They are
            // removed in the same application-then-pool order.
            if (!RemoveVirtualApplication(selectedWebsite, appName, out configMessage))
            {
                return false;
            }

            if (!RemoveApplicationPool(poolName, out configMessage))
            {
                return false;
            }

            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededRemovedVirtualApplicationAndPoolTemplate, appName, poolName);

            return true;
        }

        /// <summary>
        /// Removes vCAC report website configuration
        /// </summary>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <returns>true/false</returns>
        public static bool RemoveReportWebsiteConfiguration(out string configMessage)
        {
            configMessage = string.Empty;
            string selectedWebsite = string.Empty;
            // The report website reads the same root key setting but the ReportWebsite feature
            // subkey, so the two sites keep separate status and site name values.
            string installRootKeyValue = ConfigurationManager.AppSettings["VcacInstallRootKey"];
            int configuredSetting = 0;

            // Need to get the selected IIS site from the vCAC registry
            if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(FEATURE), FEATURE.ReportWebsite)), "ConfiguredStatus", RegistryValueKind.DWord, out configuredSetting))
            {
                // An unconfigured report site is a successful no-op with its own informational
                // message.
                if (configuredSetting != 1)
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoReportWebsiteNotConfiguredText;
                    return true;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveConfiguredStatusFromRegistryText;
                return false;
            }

            if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(FEATURE), FEATURE.ReportWebsite)), "WebsiteName", RegistryValueKind.String, out selectedWebsite))
            {
                if (string.IsNullOrEmpty(selectedWebsite))
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationEmptyWebsiteNameText;
                    return false;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveWebsiteFromRegistryText;
                return false;
            }

            // Remove both website virtual application and app pool
            string appName = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.WEBSITE_REPORT_APP_NAME);
            string poolName = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.WEBSITE_REPORT_APP_POOL_NAME);

            // Report application and pool names come from the report install properties.
            if (!RemoveVirtualApplication(selectedWebsite, appName, out configMessage))
            {
                return false;
            }

            if (!RemoveApplicationPool(poolName, out configMessage))
            {
                return false;
            }

            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededRemovedVirtualApplicationAndPoolTemplate, appName, poolName);

            return true;
        }

        /// <summary>
        /// Removes vCAC model manager web service configuration
        /// </summary>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <param name="configMode">Specifies the configuration type</param>
        /// <returns>true/false</returns>
        public static bool RemoveModelManagerWebServiceConfiguration(out string configMessage, ConfigurationMode configMode)
        {
            configMessage = string.Empty;
            string selectedWebsite = string.Empty;
            string installRootKeyValue = ConfigurationManager.AppSettings["VcacInstallRootKey"];
            int configuredSetting = 0;

            // In Upgrade mode the registry checks are skipped and the site name comes from the
            // WEBSITE_NAME install property. Removal then runs without testing ConfiguredStatus.
            if (configMode == ConfigurationMode.Upgrade)
            {
                // Grab website name from the install property
                selectedWebsite = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.WEBSITE_NAME);
                configuredSetting = 0;
            }
            else
            {
                // Need to get the selected IIS site from the vCAC registry
                if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerWeb)), "ConfiguredStatus", RegistryValueKind.DWord, out configuredSetting))
                {
                    // Outside Upgrade mode a ConfiguredStatus other than 1 returns true before any
                    // removal.
                    if (configuredSetting != 1)
                    {
                        configMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoModelManagerWebNotConfiguredText;
                        return true;
                    }
                }
                else
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveConfiguredStatusFromRegistryText;
                    return false;
                }

                if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerWeb)), "WebsiteName", RegistryValueKind.String, out selectedWebsite))
                {
                    // The registry site name must be non-empty in this mode. The upgrade path does
                    // no such check.
                    if (string.IsNullOrEmpty(selectedWebsite))
                    {
                        configMessage = ConfigurationHelperResource.ConfigurationToolApplicationEmptyWebsiteNameText;
                        return false;
                    }
                }
                else
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveWebsiteFromRegistryText;
                    return false;
                }
            }

            // Remove both website virtual application and app pool
            string appName = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.WEBSITE_MODEL_MANAGER_WEB_APP_NAME);
            string poolName = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.WEBSITE_MODEL_MANAGER_WEB_APP_POOL_NAME);

            // The model manager application and pool are removed in the same order as the other
            // components.
            if (!RemoveVirtualApplication(selectedWebsite, appName, out configMessage))
            {
                return false;
            }

            if (!RemoveApplicationPool(poolName, out configMessage))
            {
                return false;
            }

            configMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededRemovedVirtualApplicationAndPoolTemplate, appName, poolName);

            return true;
        }

        /// <summary>
        /// Removes vCAC manager service configuration
        /// </summary>
        /// <param name="configMessage">Specifies output configuration message</param>
        /// <returns>true/false</returns>
        public static bool RemoveManagerServiceConfiguration(out string configMessage)
        {
            // in seconds
            double timeoutSeconds = 60.0;
            // The 60-second timeout set above is passed to WindowsServiceHelpers.UninstallService.
            configMessage = string.Empty;
            string installRootKeyValue = ConfigurationManager.AppSettings["VcacInstallRootKey"];
            int configuredSetting = 0;

            // Need to get the configured status from the vCAC registry
            if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, Path.Combine(installRootKeyValue, Enum.GetName(typeof(FEATURE), FEATURE.ManagerService)), "ConfiguredStatus", RegistryValueKind.DWord, out configuredSetting))
            {
                // An unconfigured manager service returns true without checking for the service.
                if (configuredSetting != 1)
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoManagerServiceNotConfiguredText;
                    return true;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveConfiguredStatusFromRegistryText;
                return false;
            }

            // Check if no service is installed since it has been configured
            if (!WindowsServiceHelpers.WindowsServiceExists(VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.MANAGER_SERVICE_SERVICENAME)))
            {
                // Configured status with no installed service counts as success, with an empty
                // message.
                return true;
            }

            // The service name is read again from install properties. The result and message come
            // straight from UninstallService.
            return WindowsServiceHelpers.UninstallService(VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.MANAGER_SERVICE_SERVICENAME), timeoutSeconds, out configMessage);
        }

        /// <summary>
        /// Removes vCAC website https port binding
        /// </summary>
        /// <param name="configMessage">Specifies output configuration message</param>
        public static bool RemoveWebsiteHttpsPortBinding(out string configMessage)
        {
            configMessage = string.Empty;
            // All three values are read directly under the root key, not from a feature subkey as
            // in the other removal methods.
            string installRootKeyValue = ConfigurationManager.AppSettings["VcacInstallRootKey"];
            string selectedWebsite = string.Empty;
            string httpsPortToRemove = string.Empty;
            string httpsBool = string.Empty;

            if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, installRootKeyValue, "Https", RegistryValueKind.String, out httpsBool))
            {
                // Only emptiness of the Https value is tested. Empty skips removal with true, and
                // any non-empty text continues to the port lookup.
                if (string.IsNullOrEmpty(httpsBool))
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoSkipHttpsPortRemovalPortEmptyText;
                    return true;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveHttpsFromRegistryText;
                return false;
            }

            if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, installRootKeyValue, "HttpsPort", RegistryValueKind.String, out httpsPortToRemove))
            {
                // Once https is flagged, an empty port is a failure, not a skip, because the
                // binding to remove cannot be built.
                if (string.IsNullOrEmpty(httpsPortToRemove))
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationWarningSkipHttpsPortRemovalPortEmptyText;
                    return false;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveHttpsPortFromRegistryText;
                return false;
            }

            // Need to get the selected IIS site from the vCAC registry
            if (CommonUtilities.GetRegistryValue<string>(RegistryHive.LocalMachine, installRootKeyValue, "WebsiteName", RegistryValueKind.String, out selectedWebsite))
            {
                // The site name must be non-empty, since RemoveIisBinding rejects empty names
                // anyway.
                if (string.IsNullOrEmpty(selectedWebsite))
                {
                    configMessage = ConfigurationHelperResource.ConfigurationToolApplicationWarningSkipHttpsPortRemovalWebsiteEmptyText;
                    return false;
                }
            }
            else
            {
                configMessage = ConfigurationHelperResource.ConfigurationToolApplicationUnableToRetrieveWebsiteFromRegistryText;
                return false;
            }

            // The stored port becomes "*:port:" inside RemoveIisBinding. A missing site there
            // still returns true.
            return RemoveIisBinding(selectedWebsite, httpsPortToRemove, out configMessage);
        }

        /// <summary>
        /// Removes vCAC virtual application and app pool
        /// </summary>
        /// <param name="selectedWebsite">Specifies the target website hosting virtual app</param>
        /// <param name="appName">Specifies the target virtual application</param>
        /// <param name="appPoolName">Specifies the target application pool</param>
        /// <param name="removeMessage">Specifies output removal message</param>
        /// <returns>true/false</returns>
        public static bool RemoveVirtualAppAndAppPool(string selectedWebsite, string appName, string appPoolName, out string removeMessage)
        {
            // The caller supplies all names. The application is removed before its pool, and the
            // first failure stops the method with that step's message.
            removeMessage = string.Empty;

            // Remove both website virtual application and app pool

            if (!RemoveVirtualApplication(selectedWebsite, appName, out removeMessage))
            {
                return false;
            }

            if (!RemoveApplicationPool(appPoolName, out removeMessage))
            {
                return false;
            }

            // The success message names the application and the pool.
            removeMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationSucceededRemovedVirtualApplicationAndPoolTemplate, appName, appPoolName);

            return true;
        }

        /// <summary>
        /// Performs reset and backup and restore on IIS server using appcmd.exe
        /// </summary>
        /// <param name="action">Specifies task to perform</param>
        /// <param name="logger">Specifies logger instance</param>
        /// <param name="configHelper">Specifies config helper to send progress instance</param>
        /// <param name="backupName">Specifies backup name to create/restore</param>
        /// <param name="verbose">Specifies whether to display verbose info</param>
        /// <returns>true/false</returns>
        public static bool PerformIisAdministrativeOperation(IisOperation action, VcacLogger logger, ConfigurationStatusHelpers configHelper, string backupName = null, bool verbose = false)
        {
            // configMessage is only filled by the catch blocks and is logged when the operation
            // fails with an exception.
            string configMessage = string.Empty;
            
            try
            {
                using (Process proc = new Process())
                {
                    // appcmd.exe lives in the inetsrv folder under the system directory, such as
                    // C:\Windows\System32\inetsrv\appcmd.exe. Reset replaces this path below.
                    proc.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, "inetsrv\\appcmd.exe");
                    proc.StartInfo.LoadUserProfile = true;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;
                    // Output is redirected so it can be logged. Unlike the aspnet_regiis runs, no
                    // output encoding is set here.
                    proc.StartInfo.RedirectStandardOutput = true;

                    // Build set of arguments to execute
                    switch (action)
                    {
                        case IisOperation.Backup:
                        {
                            // Backup and Restore need a name without double quotes, since it is
                            // wrapped in quotes. An invalid name throws
                            // VcacConfigurationException, which the matching catch turns into a
                            // failure.
                            if (string.IsNullOrEmpty(backupName) || backupName.Contains("\""))
                            {
                                throw new VcacConfigurationException(ConfigurationHelperResource.ConfigurationToolApplicationInvalidBackupNamePerformIISAdministrativeTaskText);
                            }

                            // For example, backupName "pre-setup" gives the arguments: add backup
                            // "pre-setup".
                            proc.StartInfo.Arguments = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"add backup ""{0}""", backupName);
                            break;
                        }
                        case IisOperation.Restore:
                        {
                            if (string.IsNullOrEmpty(backupName) || backupName.Contains("\""))
                            {
                                throw new VcacConfigurationException(ConfigurationHelperResource.ConfigurationToolApplicationInvalidBackupNamePerformIISAdministrativeTaskText);
                            }

                            // Restore uses the same quoting, giving: restore backup "pre-setup".
                            proc.StartInfo.Arguments = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"restore backup ""{0}""", backupName);
                            break;
                        }
                        case IisOperation.Reset:
                        {
                            // Reset runs iisreset.exe from the system directory with no arguments,
                            // replacing the appcmd path set above.
                            proc.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, "iisreset.exe");
                            break;
                        }
                    }

                    // The process is fully configured before it is passed to NotifyTroubleshooter
                    // and started.
                    CommonUtilities.NotifyTroubleshooter(proc, logger);

                    proc.Start();

                    string readline = string.Empty;

                    while (!proc.StandardOutput.EndOfStream)
                    {
                        // Each output line is logged. It is pushed to the status display only when
                        // verbose is set and a helper is present.
                        readline = proc.StandardOutput.ReadLine();

                        if ((verbose) && (configHelper != null))
                        {
                            configHelper.PushMessage(readline);
                        }

                        logger.LogConfigurationMessage(readline, CONFIG_OUTPUT_TYPE.INFO);
                    }

                    // The exit code is read only after output reaches end of stream and the
                    // process has exited. Any non-zero code from appcmd or iisreset counts as failure.
                    proc.WaitForExit();
                    int exitCode = proc.ExitCode;

                    // A non-zero exit pushes the failure text and returns false without a warning
                    // log, because configMessage is still empty.
                    if (exitCode != 0)
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedPerformIISAdministrativeTaskText);
                        }
                        
                        return false;
                    }
                    else
                    {
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompletedPerformIISAdministrativeTaskText);
                        }
                        
                        return true;
                    }
                }
            }
            catch (Win32Exception ex)
            {
                // These three exception types lead to the shared failure path, which pushes the
                // failure text and logs the exception message as a warning.
                configMessage = ex.Message;
            }
            catch (InvalidOperationException ex)
            {
                configMessage = ex.Message;
            }
            catch (VcacConfigurationException ex)
            {
                configMessage = ex.Message;
            }

            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedPerformIISAdministrativeTaskText);
            }

            logger.LogConfigurationMessage(configMessage, CONFIG_OUTPUT_TYPE.WARNING);

            return false;
        }

        /// <summary>
        /// Gets the list of available IIS websites
        /// </summary>
        /// <returns>Available websites list</returns>
        private static List<string> GetAvailableWebsites()
        {
            // Only sites that can serve web traffic are listed. A site with only non-web bindings,
            // such as net.tcp, is left out.
            List<string> availableWebsites = new List<string>();

            using (ServerManager iisManager = new ServerManager())
            {
                SiteCollection allSites = iisManager.Sites;
                Microsoft.Web.Administration.Site site = null;
                BindingCollection bindings = null;
                int websitePort = 0;

                // Loop through each site and keep those with an http/https binding
                foreach (var webSite in allSites)
                {
                    // Sites are visited in the collection's order, so the list keeps IIS order.
                    site = webSite;

                    if (site != null)
                    {
                        bindings = site.Bindings;
                        // The port is reset for each site so a value from an earlier site cannot
                        // carry over.
                        websitePort = 0;

                        foreach (Binding binding in bindings)
                        {
                            // The first http or https binding decides, compared without regard to
                            // case. For example, bindings net.tcp and https *:443: give port 443.
                            if (binding.Protocol.Equals("http", StringComparison.OrdinalIgnoreCase) ||
                                binding.Protocol.Equals("https", StringComparison.OrdinalIgnoreCase))
                            {
                                websitePort = binding.EndPoint.Port;
                                break;
                            }
                        }

                        // Only a port above 0 adds the site name, so the site needs at least one
                        // http or https binding with a real port.
                        if (websitePort > 0)
                        {
                            availableWebsites.Add(site.Name);
                        }
                    }
                }
            }

            return availableWebsites;
        }

        /// <summary>
        /// Creates an application on the target website/appname
        /// </summary>
        /// <param name="siteName">Specifies web site name</param>
        /// <param name="appName">Specifies application name</param>
        /// <param name="physicalPath">Specifies physical installation path</param>
        /// <param name="configMessage">Specifies output status message</param>
        /// <returns>true/false</returns>
        private static bool CreateApplication(string siteName, string appName, string physicalPath, out string configMessage)
        {
            // Called first by ConfigureVirtualApplication. It only adds the application, and the
            // next step looks it up.
            configMessage = string.Empty;

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    Site targetSite = iisManager.Sites[siteName];

                    if (targetSite == null)
                    {
                        // A missing site is reported with the site-not-found resource text, and
                        // nothing is changed.
                        configMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, Resource.WebSiteNotFoundInIIS, siteName);
                        return false;
                    }

                    // ApplicationCollection.Add with a path and a physical path creates the
                    // application together with its root virtual directory mapped to physicalPath.
                    // For example, "Portal" becomes "/Portal".
                    targetSite.Applications.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}", appName),
                        physicalPath);

                    // The change is written only here. A duplicate application path is reported by
                    // IIS through a ServerManagerException, caught below.
                    iisManager.CommitChanges();
                }
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates virtual application on the target website/appname
        /// </summary>
        /// <param name="siteName">Specifies web site name</param>
        /// <param name="appName">Specifies application name</param>
        /// <param name="poolName">Specifies application pool name</param>
        /// <param name="physicalPath">Specifies physical installation path</param>
        /// <param name="configMessage">Specifies output status message</param>
        /// <returns>true/false</returns>
        private static bool CreateVirtualApplication(string siteName, string appName, string poolName, string physicalPath, out string configMessage)
        {
            // This must run after CreateApplication has committed, because it looks up the
            // application created there.
            configMessage = string.Empty;

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    Site targetSite = iisManager.Sites[siteName];

                    if (targetSite == null)
                    {
                        configMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, Resource.WebSiteNotFoundInIIS, siteName);
                        return false;
                    }

                    // The lookup uses the same "/" + appName key. A null result is not handled by
                    // the catch, which takes only ServerManagerException.
                    Application targetVcacApp = targetSite.Applications[string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}", appName)];

                    // A virtual directory named "/" + appName is added inside the application and
                    // mapped to the same physical path. For example, appName "Portal" adds /Portal
                    // inside /Portal.
                    targetVcacApp.VirtualDirectories.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}", appName), physicalPath);

                    // Setup vCAC Application Pool
                    targetVcacApp.ApplicationPoolName = poolName;

                    // Both the new virtual directory and the pool assignment are committed
                    // together. The pool named poolName is expected to exist already.
                    iisManager.CommitChanges();
                }
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes virtual application from website/app name combination
        /// </summary>
        /// <param name="siteName">Specifies web site name</param>
        /// <param name="appName">Specifies application name</param>
        /// <param name="configMessage">Specifies output status message</param>
        /// <returns>true/false</returns>
        private static bool RemoveVirtualApplication(string siteName, string appName, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    Site targetSite = null;
                    ApplicationCollection applications = null;
                    Application targetApp = null;

                    // A site that is gone holds no application, so there is nothing to remove,
                    // as RemoveIisBinding does for a missing site.
                    targetSite = iisManager.Sites[siteName];
                    // Returning true without a message lets the removal callers go on to remove
                    // the pool.
                    if (targetSite == null)
                    {
                        return true;
                    }

                    applications = targetSite.Applications;
                    // The application key is "/" + appName. A missing application also returns
                    // true, because there is nothing left to remove.
                    targetApp = applications[string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}", appName)];

                    if (targetApp != null)
                    {
                        applications.Remove(targetApp);
                        // CommitChanges runs only when something was removed, so a missing
                        // application writes nothing.
                        iisManager.CommitChanges();
                    }
                }
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the application pool from target website/app name
        /// </summary>
        /// <param name="poolName">Specifies application pool name to remove</param>
        /// <param name="configMessage">Specifies output status message</param>
        /// <returns>true/false</returns>
        private static bool RemoveApplicationPool(string poolName, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    ApplicationPoolCollection appPools = iisManager.ApplicationPools;
                    // The pool is looked up by name in the same collection it is removed from. A
                    // missing pool returns true with an empty message.
                    ApplicationPool targetPool = iisManager.ApplicationPools[poolName];

                    if (targetPool != null)
                    {
                        appPools.Remove(targetPool);
                        // Removing a pool that an application still uses is left to IIS to accept
                        // or refuse. A refusal arrives as a ServerManagerException.
                        iisManager.CommitChanges();
                    }
                }
            }
            catch (ServerManagerException ex)
            {
                configMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates vCAC application settings
        /// </summary>
        /// <param name="siteName">Specifies the target website</param>
        /// <param name="appName">Specifies the target virtual application (vCAC)</param>
        /// <param name="defaultFile">Specifies the vCAC default file</param>
        /// <param name="configMessage">Specifies output status message</param>
        /// <returns>true/false</returns>
        private static bool CreateApplicationSettings(string siteName, string appName, string defaultFile, out string configMessage)
        {
            // All sections are edited in applicationHost.config at the location siteName/appName,
            // such as "Default Web Site/Portal", and saved by one CommitChanges at the end.
            configMessage = string.Empty;

            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    // Enable handlers
                    Configuration webConfig = iisManager.GetApplicationHostConfiguration();

                    // GetSection with a location path edits the settings for that application
                    // only, not server-wide.
                    ConfigurationSection handlersSection = webConfig.GetSection("system.webServer/handlers",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    // The handlers accessPolicy allows Read and Script for the application.
                    handlersSection["accessPolicy"] = "Read, Script";

                    // Enable windows auth
                    ConfigurationSection windowsAuthenticationSection = webConfig.GetSection("system.webServer/security/authentication/windowsAuthentication",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    // Windows authentication is turned on. Anonymous, digest and basic
                    // authentication are turned off next, so Windows authentication is the only
                    // scheme this method enables for the application.
                    windowsAuthenticationSection["enabled"] = true;

                    // Disable anonymous access
                    ConfigurationSection anonymousAuthenticationSection = webConfig.GetSection("system.webServer/security/authentication/anonymousAuthentication",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    anonymousAuthenticationSection["enabled"] = false;

                    ConfigurationSection digestAuthenticationSection = webConfig.GetSection("system.webServer/security/authentication/digestAuthentication",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    digestAuthenticationSection["enabled"] = false;

                    ConfigurationSection basicAuthenticationSection = webConfig.GetSection("system.webServer/security/authentication/basicAuthentication",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    basicAuthenticationSection["enabled"] = false;

                    // Setup default documents
                    ConfigurationSection defaultDocumentSection = webConfig.GetSection("system.webServer/defaultDocument",
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    // The default document list is edited at application level. A remove entry for
                    // defaultFile is added before the add entry, so an entry of the same name
                    // inherited from a parent level does not clash as a duplicate.
                    ConfigurationElementCollection filesCollection = defaultDocumentSection.GetCollection("files");
                    ConfigurationElement configElement = filesCollection.CreateElement("remove");

                    configElement["value"] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", defaultFile);

                    ConfigurationElement addElement = filesCollection.CreateElement("add");

                    addElement["value"] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", defaultFile);

                    // Entry order in the files collection matters: the remove must come before the
                    // add for the same value.
                    filesCollection.Add(configElement);
                    filesCollection.Add(addElement);

                    // Retrieve the ASP section for the virtual application
                    ConfigurationSection aspSection = webConfig.GetSection("system.webServer/asp", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    // Enable buffering on default page
                    aspSection["bufferingOn"] = true;

                    // Set session state
                    ConfigurationElement sessionAttribute = aspSection.GetChildElement("session");

                    // ASP buffering is turned on for the application, and session state is enabled
                    // through the child session element.
                    sessionAttribute["allowSessionState"] = true;

                    // The access section's sslFlags value "Ssl" makes the application require SSL,
                    // so it needs the https binding added by ConfigureIisBinding.
                    ConfigurationSection accessSection = webConfig.GetSection("system.webServer/security/access", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}", siteName, appName));

                    // Ensure SSL
                    accessSection["sslFlags"] = "Ssl";

                    // Commit changes
                    iisManager.CommitChanges();
                }
            }
            catch (ServerManagerException ex)
            {
                // Any ServerManagerException from reading a section or committing returns false
                // with its message. No partial commit happens before this point.
                configMessage = ex.Message;
                return false;
            }

            return true;
        }
    }
}
