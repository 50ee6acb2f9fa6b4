/*
 * Registers this installation with a component registry and keeps that registration current.
 * RegisterSolutionUser creates a solution user with a fresh self-signed certificate and writes the
 * registry settings into a neighbouring executable's app config. UpdateSolutionUser later replaces
 * that certificate and saves it, scrambled, as a global property. The endpoint, plugin,
 * notification and service catalog methods all use clients from the shared client factory and read
 * the registry id stored under Installation.Cafe.ComponentRegistryId, so they depend on that
 * property being set. Node registration creates or reuses a management agent certificate in the
 * machine store, sends its public part to the management endpoint, then gives the Administrators
 * group access to its private key file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WellaNor.Common;
using WellaNor.Common.Client;
using WellaNor.Common.Utils;
using WellaNor.Repository;
using WellaNor.Repository.Core;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Threading.Tasks;
using EvteTo.Cafe.CallbackProxyTypes;
using EvteTo.Cafe.ClientExtensions;
using EvteTo.Cafe.ComponentRegistryTypes;
using EvteTo.Cafe.ManagementEndpointTypes;
using EvteTo.Cafe.NotificationTypes;
using EvteTo.Cafe.PluginTypes;
using System.Configuration;

namespace EvteTo.Cafe.Client
{
   /// <summary>
   /// Every member is static and blocks with .Result or .Wait(). Even the three Task-returning
   /// catalog methods block the caller while they create their client.
   /// </summary>
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
   public static class Registration
   {
      /// <summary>
      /// Relative to the common application data folder. FindKeyLocation searches here first for
      /// machine-wide RSA key container files.
      /// </summary>
      const string CommonApplicationKeysLocation = @"Microsoft\Crypto\RSA\MachineKeys";
      /// <summary>
      /// Relative to the user's application data folder. FindKeyLocation searches every immediate
      /// subfolder of this path, never the path itself.
      /// </summary>
      const string PersonalKeysLocation = @"Microsoft\Crypto\RSA\";

      /// <summary>
      /// Shared by RetrieveServerCertificates and its validation callback. Each call replaces it
      /// with an empty collection, the callback appends to it during the request, and that same
      /// object is returned to the caller.
      /// </summary>
      static X509Certificate2Collection collection;

      /// <summary>
      /// The steps run in a fixed order. The STS client picks the registration variant and the
      /// admin credentials obtain a bearer token. The registry then creates the user from the new
      /// certificate's formatted data, the config file records the settings, and only then is the
      /// user data stored with the registry's id. An exception at any blocking call stops the
      /// sequence, leaving the later steps undone.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Console.WriteLine(System.String)")]
      public static void RegisterSolutionUser(RegistrationData regData, string adminUserName, string adminPassword, bool singleInstance, bool solutionClientsCreation)
      {
         var clientFactory = new RegistrationClientFactoryFactory(regData);
         RegisterSolutionUserBase registration;
         var stsClient = clientFactory.Factory.GetSecurityTokenServiceAsync().Result;
         // The concrete STS client type decides which RegisterSolutionUserBase subclass formats
         // and stores the secret. Any client that is not the Horizon type gets the SSO2 variant.
         if (stsClient is HorizonSecurityTokenServiceClient)
         {
            registration = new HorizonRegisterSolutionUser(regData);
         }
         else
         {
            registration = new SSO2RegisterSolutionUser(regData);
         }

         var guid = Guid.NewGuid();
         // The same guid appears in the user name and is later passed to StoreSolutionUserData.
         // With solutionClientsCreation true the name is sso.usr- followed by the guid; otherwise
         // it is raldavik.usr- followed by it.
         string username = solutionClientsCreation ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "sso.usr-{0}", guid) : string.Format(System.Globalization.CultureInfo.InvariantCulture, "raldavik.usr-{0}", guid);
         X509Certificate2 secret = RegisterSolutionUserBase.GenerateSecret(username);
         SecurityContext securityContext = stsClient.RequestBearerToken(regData.TenantId, adminUserName, adminPassword);

         // The registry connection accepts a server certificate only when it matches one of the
         // hashes the client factory was built with from regData.
         var callback = new TrustedCertificatePredicate(serverCert => Certificates.CertificateMatchesHashList(serverCert, clientFactory.TrustedRemoteCertificateHashes));
         var userData = registration.FormatPassedUserSecret(secret);

         System.Guid id;
         using (var registryClient = new ComponentRegistryClient(regData.ComponentRegistryUrl, securityContext, callback))
         {
            // Blocks until the registry returns the new user's id; singleInstance is forwarded
            // unchanged.
            id = registryClient.CreateSolutionUserAsync(username, "blueprint.service", userData, singleInstance).Result;
         }
         // UpdateAppConfigFile returns false only when the file is absent, so the second config
         // file is tried only when the first does not exist. If both are absent, no config is
         // written and no error is raised.
         if (!UpdateAppConfigFile(@"..\WellaNor.DEM.exe.config", regData, secret))
         {
            UpdateAppConfigFile(@"..\VRMAgent.exe.config", regData, secret);
         }
         registration.StoreSolutionUserData(guid, secret, id);
      }

      /// <summary>
      /// Resolves fileToBeUpdated against the executing assembly's directory, so a leading ..
      /// points at its parent folder. Each of the four appSettings keys is added when missing or
      /// overwritten when present, so repeated calls leave one entry per key. Returns true after
      /// saving, and false without creating anything when the file does not exist. When secret is
      /// null, the certificate in regData supplies the SolutionUserId value.
      /// </summary>
      public static bool UpdateAppConfigFile(string fileToBeUpdated, RegistrationData regData, X509Certificate2 secret)
      {
         // The certificate's friendly name is its common name (Certificates.CreateSelfSignedCertificate gives it both);
         // read from the subject, which every runtime keeps (Mono does not carry friendly names).
         var friendlyName = Certificates.GetCertificateCommonName(secret ?? regData.SolutionUserCertificate);

         var configMap = new ExeConfigurationFileMap();

         configMap.ExeConfigFilename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            fileToBeUpdated);

         if (File.Exists(configMap.ExeConfigFilename))
         {
            // ConfigurationUserLevel.None opens the mapped executable-level file itself rather
            // than a per-user file.
            var config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

            if (!config.AppSettings.Settings.AllKeys.Contains("EnableSSOAuthentication"))
            {
               config.AppSettings.Settings.Add("EnableSSOAuthentication", "true");
            }
            else
            {
               config.AppSettings.Settings["EnableSSOAuthentication"].Value = "true";
            }

            if (!config.AppSettings.Settings.AllKeys.Contains("ComponentRegistryUrl"))
            {
               config.AppSettings.Settings.Add("ComponentRegistryUrl",
                  regData.ComponentRegistryUrl.ToString());
            }
            else
            {
               config.AppSettings.Settings["ComponentRegistryUrl"].Value =
                  regData.ComponentRegistryUrl.ToString();
            }

            if (!config.AppSettings.Settings.AllKeys.Contains("SolutionUserId"))
            {
               config.AppSettings.Settings.Add("SolutionUserId", friendlyName);
            }
            else
            {
               config.AppSettings.Settings["SolutionUserId"].Value = friendlyName;
            }

            if (!config.AppSettings.Settings.AllKeys.Contains("TrustedRemoteCertificateHashes"))
            {
               config.AppSettings.Settings.Add("TrustedRemoteCertificateHashes",
                  regData.TrustedRemoteCertificateHashesAsString);
            }
            else
            {
               config.AppSettings.Settings["TrustedRemoteCertificateHashes"].Value =
                  regData.TrustedRemoteCertificateHashesAsString;
            }

            // Saves to the mapped file before returning true. An exception here propagates instead
            // of producing false.
            config.Save(ConfigurationSaveMode.Minimal);

            return true;
         }
         return false;
      }

      /// <summary>
      /// Creates and stores the new solution user certificate.
      /// </summary>
      /// <param name="duration">TimeSpan that describes the Time span of the new certificate.</param>
      public static void UpdateSolutionUser(TimeSpan duration)
      {
         // The new certificate reuses the common name of the certificate the authenticated client
         // holds, so the solution user keeps its name and only the key and validity change. The
         // registry is updated before the global property, so if the update throws, the stored
         // certificate stays the old one.
         using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<AuthenticationClient>().Result)
         {
            var commonName = Certificates.GetCertificateCommonName((X509Certificate)client.SecurityToken.Certificate);
            var newCert = Certificates.CreateSelfSignedCertificate(commonName, duration);

            RegisterSolutionUserBase registration;
            var stsClient = CafeClientAbstractFactory.ClientFactory.GetSecurityTokenServiceAsync().Result;
            if (stsClient is HorizonSecurityTokenServiceClient)
            {
               // Null registration data suffices because here these objects are used only to
               // format the new certificate for the update call.
               registration = new HorizonRegisterSolutionUser(null);
            }
            else
            {
               registration = new SSO2RegisterSolutionUser(null);
            }

            var userDataNew = registration.FormatPassedUserSecret(newCert);

            // Blocks until the registry accepts the new certificate data for the existing user
            // named by commonName.
            client.UpdateSolutionUser(commonName, userDataNew).Wait();

            // update global properties with the new certificate
            string certBase64 = Convert.ToBase64String(newCert.Export(X509ContentType.Pfx, string.Empty), Base64FormattingOptions.InsertLineBreaks);

            // Scramble the certificate to avoid it from being stored in plain text
            GlobalPropertyHelper.SetValue("Installation.Cafe.SolutionUserCert", ScramblerHelpers.Scramble(certBase64, true));
         }
      }

      /// <summary>
      /// Sends a notification to the proxy provider that its service should be (re)registered with the appropriate service catalog.
      /// When this notification arrives, the proxy provider will asynchronously run its service catalog registration process.
      /// </summary>
      /// <returns>True if the provider processed the request, or false if the request was canceled.</returns>
      public static async Task<bool> RegisterWithServiceCatalog()
      {
         // Creating the proxy client blocks the calling thread even though the method is async.
         // The registry id is read inside the lambda, so every retry reads the current global
         // property.
         using (var proxyClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
         {
            try
            {
               // The retry helper is given 5 and a five-second span. A TaskCanceledException
               // becomes false, while any other exception reaches the caller.
               return await TaskRetryHelper.RetryAsyncOperation(() => proxyClient.RegisterRaldavikService(GlobalPropertyHelper.GetValue<System.Guid>("Installation.Cafe.ComponentRegistryId")), 5, TimeSpan.FromSeconds(5))
                                           .ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
               return false;
            }
         }
      }

      /// <summary>
      /// Sends a notification to the proxy provider that its service should be (re)registered with the appropriate service catalog.
      /// When this notification arrives, the proxy provider will asynchronously run its service catalog registration process.
      /// </summary>
      /// <returns>The id of the task created for registering the service.</returns>
      public static async Task<System.Guid> RegisterWithServiceCatalogAsync()
      {
         // Uses the same retry arguments as RegisterWithServiceCatalog, but a
         // TaskCanceledException is not caught and reaches the caller. The returned guid is the
         // task id that GetServiceCatalogRegistrationStatusHistory accepts.
         using (var proxyClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
         {
            return await TaskRetryHelper.RetryAsyncOperation(() => proxyClient.RegisterRaldavikServiceAsync(GlobalPropertyHelper.GetValue<System.Guid>("Installation.Cafe.ComponentRegistryId")), 5, TimeSpan.FromSeconds(5))
                                        .ConfigureAwait(false);
         }
      }

      /// <summary>
      /// This gets the service catalog registration status history of a task
      /// </summary>
      /// <param name="registrationTaskId">The id of the task.</param>
      /// <returns>The task's history.</returns>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public static async Task<IList<RaldavikRegistrationTaskStatus>> GetServiceCatalogRegistrationStatusHistory(System.Guid registrationTaskId)
      {
         // A single call with no retry. The history is looked up under both the stored registry id
         // and the given task id.
         using (var proxyClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
         {
            return await proxyClient.GetRaldavikServiceRegistrationStatusHistory(GlobalPropertyHelper.GetValue<System.Guid>("Installation.Cafe.ComponentRegistryId"), registrationTaskId)
                                    .ConfigureAwait(false);
         }
      }

      /// <summary>
      /// Registers the raldavik endpoint for the raldavik management ui and repository rest api.
      /// </summary>
      /// <param name="raldavikUri">Uri of the raldavik endpoint</param>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="raldavik")]
      public static void RegisterEndpoints(string endpointSpecifier, Uri raldavikUri)
      {
         // A null certificate is passed on, so the endpoints are registered without one.
         RegisterEndpoints(endpointSpecifier, raldavikUri, null);
      }

      /// <summary>
      /// Registers the specified endpoint.
      /// </summary>
      /// <param name="endpointSpecifier">Specifier for endpoints to register 
      /// (ui/wapi/repo/status). Can be null to register all endpoints.</param>
      /// <param name="raldavikUri">Raldavik Uri</param>
      /// <param name="endpointCertificate">Certificate associated with this raldavik endpoint.</param>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="raldavik")]
      public static void RegisterEndpoints(string endpointSpecifier, Uri raldavikUri, X509Certificate endpointCertificate)
      {
         var solutionServiceId = GlobalPropertyHelper.GetValue<Guid>("Installation.Cafe.ComponentRegistryId");
         // The factory keeps this client for the solution context and disposes it itself: not disposed here.
         ComponentRegistryClient client = CafeClientAbstractFactory.ClientFactory.GetSolutionClientAsync().Result;
         {
            bool registerSpecificEndpoints = endpointSpecifier != null;

            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "ui", StringComparison.OrdinalIgnoreCase))
            {
               string endpointId = "com.evteto.csp.raldavik.ui";
               client.UpdateOrCreateEndpointForService(solutionServiceId, endpointId, registerSpecificEndpoints ? raldavikUri : new Uri(raldavikUri, new Uri("/vcac", UriKind.Relative)),
                  "REST", endpointCertificate, null).Wait();
            }

            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "wapi", StringComparison.OrdinalIgnoreCase))
            {
               string endpointId = "com.evteto.csp.raldavik.api";
               client.UpdateOrCreateEndpointForService(solutionServiceId, endpointId, registerSpecificEndpoints ? raldavikUri : new Uri(raldavikUri, new Uri("/WAPI", UriKind.Relative)),
                  "REST", endpointCertificate, null).Wait();
            }
            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "repo", StringComparison.OrdinalIgnoreCase))
            {
               string endpointId = "com.evteto.csp.raldavik.repository";
               client.UpdateOrCreateEndpointForService(solutionServiceId, endpointId, registerSpecificEndpoints ? raldavikUri : new Uri(raldavikUri, new Uri("/repository", UriKind.Relative)),
                  "REST", endpointCertificate, null).Wait();
            }
            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "status", StringComparison.OrdinalIgnoreCase))
            {
               string endpointId = "com.evteto.csp.core.cafe.service.registry.status";
               // The status path /WAPI/api/status is nested, so with a null specifier this
               // endpoint sits under the same prefix as the wapi endpoint.
               client.UpdateOrCreateEndpointForService(solutionServiceId, endpointId, registerSpecificEndpoints ? raldavikUri : new Uri(raldavikUri, new Uri("/WAPI/api/status", UriKind.Relative)),
                  "REST", endpointCertificate, null).Wait();
            }
         }
      }

      /// <summary>
      /// Removes the specified endpoint.
      /// </summary>
      /// <param name="endpointSpecifier">Specifier for endpoints to remove 
      /// (ssl/ui/wapi/repo/status). Can be null to remove all endpoints.</param>
      public static void RemoveEndpoints(string endpointSpecifier)
      {
         // Follows the same specifier rules as RegisterEndpoints, plus ssl, which removes an
         // endpoint RegisterEndpoints never creates; a null specifier removes all five. Deletions
         // run one after another, and the first failing Wait stops the rest.
         var solutionServiceId = GlobalPropertyHelper.GetValue<Guid>("Installation.Cafe.ComponentRegistryId");
         // The factory keeps this client for the solution context and disposes it itself: not disposed here.
         ComponentRegistryClient client = CafeClientAbstractFactory.ClientFactory.GetSolutionClientAsync().Result;
         {
            bool registerSpecificEndpoints = endpointSpecifier != null;

            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "ssl", StringComparison.OrdinalIgnoreCase))
            {
               client.DeleteEndpoint(solutionServiceId, "com.evteto.csp.cafe.shell.ssl-callback").Wait();
            }

            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "ui", StringComparison.OrdinalIgnoreCase))
            {
               client.DeleteEndpoint(solutionServiceId, "com.evteto.csp.raldavik.ui").Wait();
            }

            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "wapi", StringComparison.OrdinalIgnoreCase))
            {
               client.DeleteEndpoint(solutionServiceId, "com.evteto.csp.raldavik.api").Wait();
            }

            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "repo", StringComparison.OrdinalIgnoreCase))
            {
               client.DeleteEndpoint(solutionServiceId, "com.evteto.csp.raldavik.repository").Wait();
            }

            if (!registerSpecificEndpoints || string.Equals(endpointSpecifier, "status", StringComparison.OrdinalIgnoreCase))
            {
               client.DeleteEndpoint(solutionServiceId, "com.evteto.csp.core.cafe.service.registry.status").Wait();
            }
         }
      }

      /// <summary>
      /// This method is used to delete the older RALDAVIK registered service under the same user within component registry. 
      /// This is applicable during the vCAC-CAFE deployment.
      /// </summary>
      public static void DeleteOldServices()
      {
         // Only the service whose id equals the stored registry id is kept. Every other service of
         // the blueprint service type is deleted one at a time, and a service with no id is passed
         // to DeleteService as Guid.Empty. A failing delete stops the loop.
         IEnumerable<ServiceInfo> servicesList;
         // The factory keeps this client for the solution context and disposes it itself: not disposed here.
         ComponentRegistryClient client = CafeClientAbstractFactory.ClientFactory.GetSolutionClientAsync().Result;
         {
            // The full list is fetched once before any deletion, so deletions do not change what
            // the loop iterates.
            servicesList = client.ListAllServices().Result;
            var solutionServiceId = GlobalPropertyHelper.GetValue<Guid>("Installation.Cafe.ComponentRegistryId");

            foreach (ServiceInfo service in servicesList.Where(
                                                 s => (s.ServiceType.ServiceTypeId == "com.evteto.csp.raldavik.blueprint.service" && 
                                                    (!s.Id.HasValue || s.Id.GetValueOrDefault() != solutionServiceId))))
            {
               client.DeleteService(service.Id.GetValueOrDefault()).Wait();
            }
         }
      }

      /// <summary>
      /// Registers the UI plugin.
      /// </summary>
      /// <param name="jsonMetadata">The JSON metadata.</param>
      public static void RegisterUIPlugin(string jsonMetadata)
      {
         // Every {UIEndpointTypeID} placeholder becomes the id RegisterEndpoints uses for the ui
         // endpoint, tying the plugin metadata to that endpoint. A null jsonMetadata throws here
         // before any client is created.
         jsonMetadata = jsonMetadata.Replace("{UIEndpointTypeID}", "com.evteto.csp.raldavik.ui");
         using (PluginClient pluginClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<PluginClient>().Result)
         {
            var uiPlugin = new Plugin();
            uiPlugin.Id = "com.evteto.csp.components.raldavik-proxy-provider";
            uiPlugin.Metadata = jsonMetadata;
            uiPlugin.Uri = new Uri("https://com.evteto.csp.component.raldavik.proxy.provider.plugin.vproxy", UriKind.Absolute);
            pluginClient.UpdateOrCreatePlugin(uiPlugin).Wait();
         }
      }

      /// <summary>
      /// Registers the UI forms plugin.
      /// </summary>
      /// <param name="jsonMetadata">The JSON metadata.</param>
      public static void RegisterUIFormsPlugin(string jsonMetadata)
      {
         // Unlike RegisterUIPlugin, the metadata is passed through unchanged, with no placeholder
         // substitution.
         using (PluginClient pluginClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<PluginClient>().Result)
         {
            var uiFormsPlugin = new Plugin();
            uiFormsPlugin.Id = "com.evteto.csp.components.raldavik-ui.forms";
            uiFormsPlugin.Metadata = jsonMetadata;
            uiFormsPlugin.Uri = new Uri("https://com.evteto.csp.raldavik.ui.vproxy", UriKind.Absolute);
            pluginClient.UpdateOrCreatePlugin(uiFormsPlugin).Wait();
         }
      }

      /// <summary>
      /// Registers the notification scenarios for the blueprint service type.
      /// </summary>
      /// <param name="notificationScenarios">Notification scenarios keyed by their ids.</param>
      public static void RegisterNotificationScenarios(IDictionary<string, ArrayList> notificationScenarios)
      {
         // Each entry's list is read by position: item 0 is the name, item 1 the description and
         // item 2 the enabled flag. Items beyond the third are ignored. An item of the wrong type
         // throws InvalidCastException, which stops the remaining entries.
         using (NotificationClient client = CafeClientAbstractFactory.ClientFactory.CreateAsync<NotificationClient>().Result)
         {
            // at a minimum we need Name, Description, and Enabled.
            foreach (KeyValuePair<string, ArrayList> kvp in notificationScenarios)
            {
               if (kvp.Value.Count >= 3)
               {
                  var notificationScenario = new NotificationScenario
                  {
                     Id = kvp.Key,
                     Name = (string)kvp.Value[0],
                     Description = (string)kvp.Value[1],
                     ServiceTypeId = "com.evteto.csp.raldavik.blueprint.service",
                     ServiceName = "{com.evteto.csp.component.raldavik.proxy.provider@iaasservice.name}",
                     Deleted = false,
                     Mandatory = false,
                     Enabled = (bool)kvp.Value[2],
                  };
                  // Scenarios are sent one at a time, so those sent before a failing call stay
                  // registered.
                  client.UpdateOrCreateNotificationScenario(notificationScenario).Wait();
               }
            }
         }
      }

      /// <summary>
      /// Requests the component-registry sso endpoint type only to take part in the TLS handshake.
      /// The returned collection holds each server certificate the validation callback saw. The
      /// process-wide callback is restored in finally, even when the request throws; in that case
      /// the exception propagates and no collection is returned.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Handler will be destroyed by HttpClient")]
      public static X509Certificate2Collection RetrieveServerCertificates(Uri serverAddress)
      {
         collection = new X509Certificate2Collection();
         var httpClientHandler = new WebRequestHandler();
         httpClientHandler.ServerCertificateValidationCallback =
             new RemoteCertificateValidationCallback(StoreCertificatesAndApprove);

         // Mono calls only the process-wide callback, not the handler's own: it is set for this request too.
         var previousCallback = System.Net.ServicePointManager.ServerCertificateValidationCallback;
         System.Net.ServicePointManager.ServerCertificateValidationCallback = StoreCertificatesAndApprove;
         using (var httpClient = new HttpClient(httpClientHandler))
         {
            var jsonRestClient = new JsonRestClient(httpClient);

            // we just need something from the server so we can get the server certificate.
            var ssoEndpoint = new Uri("component-registry/endpoints/types/sso", UriKind.Relative);
            var uri = new Uri(serverAddress, ssoEndpoint);
            try
            {
               jsonRestClient.GetResource<Endpoint>(uri).Wait();
            }
            finally
            {
               System.Net.ServicePointManager.ServerCertificateValidationCallback = previousCallback;
            }
         }

         return collection;
      }

      /// <summary>
      /// Username and password authenticate this call. The endpoint is accepted only if its
      /// certificate matches one of approvedThumbprints, and the client is disposed once
      /// registration finishes.
      /// </summary>
      public static void RegisterNode(string managementEndpointAddress, string userName, string password, string nodeId, string hostName, ICollection<byte[]> approvedThumbprints)
      {
         var endpointUri = ConstructManagementEndpointUri(managementEndpointAddress);
         var callback = new TrustedCertificatePredicate(serverCert => Certificates.CertificateMatchesHashList(serverCert, approvedThumbprints));
         using (var client = new ManagementEndpointClient(endpointUri, userName, password, callback))
         {
            RegisterNode(client, nodeId, hostName, true);
         }
      }

      /// <summary>
      /// The old node's certificate is looked up, or created if absent, before registration so that
      /// it can be removed afterwards. The new node gets its own certificate under its own id, and
      /// registration takes the certificate-authentication path.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
      public static void RegisterClonedNode(IManagementEndpointClient client, string oldNodeId, string newNodeId, string hostName)
      {
         // get the node's certificate in case it lives in our certificate store so that we 
         // can remove it after the node is registered.
         var certificate = GetManagementEndpointCertificate(oldNodeId);

         // If registration throws, RemoveCertificate is not reached and the old certificate stays
         // in the store.
         RegisterNode(client, newNodeId, hostName, false);

         // delete the certificate we just used to register with - managementEndpointClient should be logged in with the certificate 
         // authentication mechnanism to ensure this certificate is not in use.
         Certificates.RemoveCertificate(certificate);
      }

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings")]
      public static Uri ConstructManagementEndpointUri(string managementEndpointAddress)
      {
         // this will handle an https://host bit of input or just a host. Either works. If it's https:// then
         // strip it off and just add the host name back 
         if (!managementEndpointAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
             !managementEndpointAddress.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
         {
            managementEndpointAddress = "https://" + managementEndpointAddress;
         }

         var builder = new UriBuilder(managementEndpointAddress);
         bool usesDefaultPort = builder.Uri.IsDefaultPort;
         builder.Scheme = "https"; // always use https.
         if (usesDefaultPort)
         {
            // -1 makes UriBuilder use the new scheme's default port, 443 for https.
            builder.Port = -1;
         }

         return builder.Uri;
      }

      /// <summary>
      /// Searches the local machine's personal store by subject name, with three outcomes. If none
      /// is found, a self-signed certificate is created and stored. If exactly one is found, it is
      /// reused. If there are several, ArgumentException is thrown because the node's certificate
      /// cannot be chosen.
      /// </summary>
      public static X509Certificate2 GetManagementEndpointCertificate(string nodeId)
      {
         string certificateSubjectName = "EvteTo Management Agent " + nodeId;
         X509Certificate2Collection nodeCertificates = Certificates.GetCertificates(certificateSubjectName, StoreName.My, StoreLocation.LocalMachine);

         X509Certificate2 certificate = null;
         if (nodeCertificates.Count == 0)
         {
            // Five calendar years from now, expressed as a TimeSpan, so a leap day within that
            // range adds a day.
            certificate = Certificates.CreateSelfSignedCertificate(
                      certificateSubjectName,
                      DateTime.Now.AddYears(5).Subtract(DateTime.Now));

            Certificates.StoreCertificate(certificate, StoreName.My, StoreLocation.LocalMachine);
         }
         else if (nodeCertificates.Count == 1)
         {
            certificate = nodeCertificates[0];
         }
         else
         {
            throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, CafeClientStrings.ManagementAgentCertificateLookupFailed, nodeId, certificateSubjectName));
         }

         return certificate;
      }

      /// <summary>
      /// Called for TLS handshakes during RetrieveServerCertificates. Each certificate is copied
      /// into an X509Certificate2 before it is added to the shared collection.
      /// </summary>
      private static bool StoreCertificatesAndApprove(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
      {
         collection.Add(new X509Certificate2(certificate));

         // Note, we don't attempt to cancel the communication if the certificate were bogus.  
         // We don't want a self-signed or expired certificate to prevent us from 
         // trying to obtain the cert for registration.
         return true;
      }

      /// <summary>
      /// Does nothing unless the private key is an RSACryptoServiceProvider, whose key container
      /// file name is known. For that key, it adds a full-control allow rule for the built-in
      /// Administrators group to the file's existing ACL, keeping the rules already there.
      /// </summary>
      private static void GrantAdministratorsGroupAccessToCertificate(X509Certificate2 certificate)
      {
         // only RSA is supported
         var prov = certificate.PrivateKey as RSACryptoServiceProvider;
         if (prov != null)
         {
            // we found the file on disk, get the ACL
            var location = FindKeyLocation(prov.CspKeyContainerInfo.UniqueKeyContainerName);
            var fileInfo = new FileInfo(Path.Combine(location, prov.CspKeyContainerInfo.UniqueKeyContainerName));

            // open for write
            var sec = fileInfo.GetAccessControl();

            var sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null);

            sec.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.FullControl, AccessControlType.Allow));

            // Set the new access settings.
            fileInfo.SetAccessControl(sec);
         }
      }

      /// <summary>
      /// Returns the machine keys folder when the file is there; otherwise, the first subfolder of
      /// the user's RSA key folder that contains it. Throws when that folder has no subfolders, and
      /// returns an empty string when subfolders exist but none holds the file. Directory.GetFiles
      /// and GetDirectories throw DirectoryNotFoundException if a searched folder is missing.
      /// </summary>
      private static string FindKeyLocation(string keyFileName)
      {
         string location = string.Empty;

         // First, we check the Common Application Data folder
         var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
         var path = Path.Combine(appDataFolder, CommonApplicationKeysLocation);
         string[] files = Directory.GetFiles(path, keyFileName);

         if (files.Length > 0)
         {
            location = path;
         }
         else
         {
            // Next, we check each subfolder in the Application Data folder
            appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = Path.Combine(appDataFolder, PersonalKeysLocation);
            string[] subfolders = Directory.GetDirectories(path);

            if (subfolders.Length > 0)
            {
               foreach (string folder in subfolders)
               {
                  files = Directory.GetFiles(folder, keyFileName);
                  if (files.Length > 0)
                  {
                     location = folder;
                     break;
                  }
               }
            }
            else
            {
               // Oops! Didn't look everywhere
               throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, CafeClientStrings.PrivateKeyLocationNotFound, keyFileName));
            }
         }

         return location;
      }

      /// <summary>
      /// Gets or creates the node certificate and sends only its public part, DER-encoded in
      /// base64, to the management endpoint. The Administrators access grant runs only after the
      /// endpoint has accepted the node.
      /// </summary>
      private static void RegisterNode(IManagementEndpointClient client, string nodeId, string hostName, bool userNameAuth)
      {
         var certificate = GetManagementEndpointCertificate(nodeId);

         var nodeInfo = new NodeInfo();
         nodeInfo.Id = nodeId;
         nodeInfo.HostName = hostName;
         nodeInfo.NodeType = NodeType.ManagementAgent;
         nodeInfo.CertificatePublicKey = Convert.ToBase64String(certificate.Export(X509ContentType.Cert));

         // Username authentication uses the ordinary create call; certificate authentication, used
         // for clones, goes through the clone call instead.
         if (userNameAuth)
         {
            client.CreateNodeAsync(nodeInfo, System.Threading.CancellationToken.None).Wait();
         }
         else
         {
            // Node certificate authentication required - used while creating a clone of the node
            client.CreateCloneNodeAsync(nodeInfo, System.Threading.CancellationToken.None).Wait();
         }

         GrantAdministratorsGroupAccessToCertificate(certificate);
      }
   }
}
