/*
 * Lets a management agent talk to a remote management endpoint. It pings the endpoint with a
 * snapshot of this machine and its installed components, long-polls for the next pending command,
 * reads and updates commands, lists the other management agent endpoints, and re-registers a
 * cloned agent under a new identity. Every remote call goes through the Client property, which
 * asks the factory for the client on each access instead of caching it. Ping, command polling and
 * endpoint listing report the client to the factory as erroneous when the call fails, then
 * rethrow. The ping snapshot is built by CollectEnvironmentInfo, which turns metrics measures into
 * endpoint types through the Convert helpers and ConvertComponentInfo.
 */
namespace EvteTo.RaldaVik.Management.Agent
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Cafe;
    using Cafe.Client;
    using Cafe.ManagementEndpointTypes;
    using Microsoft.Win32;
    using EvteTo.RaldaVik.Component.Metrics;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Agent.Configuration;
    using EvteTo.RaldaVik.Utilities;
    using ComponentInfo = EvteTo.Cafe.ManagementEndpointTypes.ComponentInfo;
    using DriveInfo = EvteTo.Cafe.ManagementEndpointTypes.DriveInfo;
    using Strings = EvteTo.RaldaVik.Utilities.Strings;

    /// <summary>
    /// Management endpoint service implementation.
    /// </summary>
    public class ManagementEndpointService : IManagementEndpointService
    {
        #region Constants

        /// <summary>
        /// Sent in place of a version string when a component, or the management agent itself, has
        /// no version.
        /// </summary>
        private const string NotAvailable = "N/A";

        #endregion

        #region Fields

        /// <summary>
        /// Only Dispose(bool) reads this flag, to make repeated disposal a no-op; no other member
        /// checks it.
        /// </summary>
        private bool disposed;
        private IManagementEndpointClientFactory managementEndpointClientFactory;
        private IApplicationSettingsService settings;
        private ILoggingService loggingService;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementEndpointService"/> class.
        /// </summary>
        /// <param name="clientFactory">The client factory instance.</param>
        /// <param name="settings">The application settings.</param>
        /// <param name="loggingService">The logging service.</param>
        public ManagementEndpointService(
            IManagementEndpointClientFactory clientFactory,
            IApplicationSettingsService settings,
            ILoggingService loggingService)
        {
            this.managementEndpointClientFactory = clientFactory;
            this.settings = settings;
            this.loggingService = loggingService;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not cached: each access reads the factory's current client, so a client the factory
        /// swaps after Reset or ReportErroneousClient is picked up by the next call.
        /// </summary>
        private IManagementEndpointClient Client
        {
            get { return this.managementEndpointClientFactory.ManagementEndpointClient; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Ping the endpoint asynchronously.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async System.Threading.Tasks.Task<PingResult> PingAsync(string nodeId, System.Threading.CancellationToken cancellationToken)
        {
            // Collecting the environment is inside the try, so a failure gathering local metrics
            // also gets the client reported as erroneous, just like a failed remote ping.
            try
            {
                var environmentInfo = this.CollectEnvironmentInfo();
                return await this.Client.PingAsync(nodeId, environmentInfo, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Client is read from the factory again here, so whatever client the factory holds
                // at this moment is reported; the bare throw keeps the original stack trace for
                // the caller.
                this.managementEndpointClientFactory.ReportErroneousClient(this.Client);
                throw;
            }
        }

        /// <summary>
        /// Retrieve the next pending command using a long polling process.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task representing the asynchronous operation that contains the retrieved command information.</returns>
        public async System.Threading.Tasks.Task<CommandInfo> RetrieveNextPendingCommandAsync(string nodeId, System.Threading.CancellationToken cancellationToken)
        {
            
            try
            {
                var commandInfo = await this.Client.GetNextNodeCommandAsync(nodeId, cancellationToken).ConfigureAwait(false);
                // Only a command still waiting for the agent is handed back; a null reply or any
                // other status gives null, so the caller treats it the same as having no command.
                if (commandInfo != null && commandInfo.Status == CommandStatus.PendingAgent)
                {
                    return commandInfo;
                }

                return null;
            }
            catch (Exception)
            {
                this.managementEndpointClientFactory.ReportErroneousClient(this.Client);
                throw;
            } 
        }

         /// <summary>
        /// Retrieves management agent endpoints list.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>List of management agent endpoints.</returns>
        public async System.Threading.Tasks.Task<System.Collections.Generic.IList<Tuple<System.Uri, string>>> RetrieveManagementEndpointsListAsync(System.Threading.CancellationToken cancellationToken)
        {
            NodeInfoCollection nodes;
            try
            {
                // Only this remote fetch is guarded by the report-and-rethrow handler; errors
                // while building the list below are handled per node.
                nodes = await this.Client.GetNodesByTypeAsync(NodeType.ManagementAgent, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                this.managementEndpointClientFactory.ReportErroneousClient(this.Client);
                throw;
            }

            var uris = new List<Tuple<Uri, string>>();
            // The node type is filtered again on the client side, so a reply containing other node
            // types still yields only management agents.
            foreach (var node in nodes.Where(n => n.NodeType == NodeType.ManagementAgent))
            {
                try
                {
                    var managementEndpointUri = new UriBuilder(Uri.UriSchemeHttps, node.HostName, 5480).Uri;
                    // If validation throws an ArgumentException or FormatException, the node is
                    // skipped and the loop moves on.
                    ManagementEndpointConfigurationElement.ValidateAddress(managementEndpointUri.ToString());
                    // The node's certificate arrives as Base64; bad Base64 throws FormatException
                    // and unreadable certificate bytes throw CryptographicException, and either
                    // way the node is dropped. Each endpoint URI is paired with its certificate
                    // thumbprint so the caller can check that certificate.
                    var certificate = new X509Certificate2(Convert.FromBase64String(node.CertificatePublicKey));
                    uris.Add(new Tuple<Uri, string>(managementEndpointUri, certificate.Thumbprint));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // Ignore bad certificate
                }
                catch (FormatException)
                {
                    // Ignore bad address format
                }
                catch (ArgumentException)
                {
                    // Ignore bad address format
                }
            }

            // An empty list comes back when no node passes all the checks; the caller gets no
            // error for the nodes that were skipped.
            return uris;
        }


        /// <summary>
        /// Get command using command Id asynchronously.
        /// </summary>
        /// <param name="commandId">The command identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task representing the asynchronous operation that contains the retrieved command information.</returns>
        public async System.Threading.Tasks.Task<CommandInfo> GetCommandAsync(Guid commandId, System.Threading.CancellationToken cancellationToken)
        {
            // Unlike the ping and polling calls, a failure here goes straight to the caller
            // without the client being reported to the factory.
            return await this.Client.GetCommandAsync(commandId, cancellationToken).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Updates a command information.
        /// </summary>
        /// <param name="commandInfo">The command information.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async System.Threading.Tasks.Task<bool> UpdateCommandAsync(CommandInfo commandInfo, System.Threading.CancellationToken cancellationToken)
        {
            // Uses the create-or-update call, so the same method both stores a new command record
            // and overwrites an existing one; the boolean comes straight from the client.
            return await this.Client.CreateOrUpdateCommandAsync(commandInfo, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Reregisters the management agent.
        /// </summary>
        /// <exception cref="Exception">Thrown for any reregister failures.</exception>
        public void ReregisterClonedManagementAgent()
        {
            // The new node id is an upper-case GUID string, and the display name is built from it,
            // e.g. id "3F2A…" gives name "Clone_3F2A…".
            string newAgentNodeId = Guid.NewGuid().ToString().ToUpper(CultureInfo.InvariantCulture);
            string newAgentName = string.Format(CultureInfo.InvariantCulture, "Clone_{0}", newAgentNodeId);

            try
            {
                // The steps run in order: register remotely under the old agent identifier, then
                // write the new id to the settings and the registry, then reset the factory. If
                // registration throws, nothing local has changed; if a later step throws, the
                // remote registration has already happened.
                Registration.RegisterClonedNode(this.Client, this.settings.AgentIdentifier, newAgentNodeId, newAgentName);
                this.settings.UpdateClonedAgentConfiguration(newAgentNodeId);
                CommonUtilityHelper.SetManagementAgentPropertyInRegistry("NodeId", newAgentNodeId);

                //Reset the client factory object to reinitialize the client factory
                this.managementEndpointClientFactory.Reset();

                // Logged only after every step has succeeded, including the factory reset.
                this.loggingService.WriteInfoFormatted(
                    ManagementAgentResources.ManagementAgentCloneRegistrationSuccess, 
                    new object[] { ManagementAgentResources.ApplicationName, newAgentNodeId, newAgentName });
            }
            catch (Exception e)
            {
                // The failure is logged at info level with the full exception text, then rethrown
                // so the caller can attempt re-registration again later.
                this.loggingService.WriteInfoFormatted(
                    ManagementAgentResources.ManagementAgentCloneRegistrationFailed,
                    new object[] { ManagementAgentResources.ApplicationName, e.ToString() });

                //Rethrow the exception to re-register again later
                throw;
            }
        }

        /// <summary>
        /// Dispose the management endpoint service instance.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed after disposal, although this class holds no resources of
            // its own to release.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected and Private Methods

        /// <summary>
        /// Releases all resources used by this <see cref="ManagementEndpointService"/>.
        /// </summary>
        /// <param name="disposing">True, if explicit dispose (i.e., not from the finalizer).</param>
        protected virtual void Dispose(bool disposing)
        {
            // A repeated call returns at once; the only effect of disposing is setting the flag.
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
        }

        /// <summary>
        /// Copies the drive name, total size and free space from a metrics measure into the
        /// endpoint's drive type.
        /// </summary>
        private static DriveInfo ConvertDriveMeasure(DriveMeasure measure)
        {
            var driveInfo = new DriveInfo(measure.Name)
            {
                Size = measure.DiskSize,
                FreeSpace = measure.DiskFreeSpace
            };

            return driveInfo;
        }

        /// <summary>
        /// Maps total and free memory one to one into the endpoint's memory type.
        /// </summary>
        private static MemoryInfo ConvertMemoryMeasure(MemoryMeasure measure)
        {
            return new MemoryInfo
            {
                Total = measure.TotalMemory,
                Free = measure.FreeMemory
            };
        }

        private static ProcessorInfo ConvertProcessorMeasure(ProcessorMeasure measure)
        {
            // The cast drops any fractional part of the usage value, so 37.9 percent is sent as
            // 37.
            return new ProcessorInfo
            {
                CpuPercentage = (long)measure.UsagePercent
            };
        }

        /// <summary>
        /// Copies the component type, host, status and ping of one latency measure unchanged.
        /// </summary>
        private static LatencyInfo ConvertLatencyMeasure(LatencyMeasure measure)
        {
            return new LatencyInfo
            {
                ComponentType = measure.ComponentType,
                Host = measure.Host,
                Status = measure.Status,
                Ping = measure.Ping
            };
        }

        /// <summary>
        /// Follows a chain: the component's HttpsPort registry value, then the thumbprint of the
        /// certificate bound to that port, then that certificate from the personal store. If any
        /// link is missing, the certificate fields are left as they were.
        /// </summary>
        private static void SetServerComponentPingInfoCertificateData(EvteTo.RaldaVik.ComponentHelper.ComponentInfo installedComponent, ComponentInfo componentInfo)
        {
            string httpsPort = null;
            string certificateThumbprint = null;
            X509Certificate2 certificate = null;

            if (CommonUtilityHelper.GetLocalRegistryValue(installedComponent.RegistryKey, "HttpsPort", RegistryValueKind.String, out httpsPort))
            {
                certificateThumbprint = CommonUtilityHelper.GetCertificateBoundToPort(httpsPort);
            }

            if (!string.IsNullOrEmpty(certificateThumbprint))
            {
                certificate = CertificatesHelper.GetCertificateFromStore(certificateThumbprint, StoreName.My);
            }

            if (certificate != null)
            {
                // The port is stored only when a certificate was actually found, so port and
                // thumbprint are always set together.
                componentInfo.Certificate.Port = httpsPort;
                componentInfo.Certificate.Thumbprint = certificate.Thumbprint;
                DateTime expirationDate;
                // The expiration string is parsed with the current culture; if parsing fails, the
                // expiration date is left unset instead of throwing.
                if (DateTime.TryParse(certificate.GetExpirationDateString(), out expirationDate))
                {
                    componentInfo.Certificate.ExpirationDate = expirationDate;
                }
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private ComponentInfo ConvertComponentInfo(EvteTo.RaldaVik.ComponentHelper.ComponentInfo installedComponent)
        {
            // Builds the endpoint's view of one installed component: the common fields, then a
            // state chosen by component type, then metrics when the object carries them.
            ComponentInfo componentInfo = new ComponentInfo();
            componentInfo.ComponentType = installedComponent.ComponentType.ToString();
            componentInfo.Name = installedComponent.Name;
            // A component without a version is sent as "N/A" instead of null.
            componentInfo.Version = (installedComponent.Version != null) ? installedComponent.Version.ToString() : NotAvailable;
            // Only the drive root is kept, e.g. C:\Program Files\App gives C:\.
            componentInfo.InstallationDrive = Path.GetPathRoot(installedComponent.InstallDirectory);
            // A Normal condition becomes null, so only abnormal conditions carry a value.
            componentInfo.Condition = installedComponent.Condition.Equals(ComponentCondition.Normal) ? null : installedComponent.Condition.ToString();

            // Each group of component types gets its state from a different source: a Windows
            // service name, the manager service check, an IIS web application, or a fixed value.
            switch (installedComponent.ComponentType)
            {
                case ComponentTypes.DemOrchestrator:
                case ComponentTypes.Dem:
                    // The orchestrator role and the component name fill the DEM service name
                    // template; DemWorker below uses the same template with the worker role.
                    componentInfo.State = Enum.GetName(typeof(ComponentState), InstallationHelper.GetServiceComponentState(CommandConstants.DemServiceNameTemplate.FormatString(CommandConstants.DemRoleOrchestrator, componentInfo.Name)));
                    break;
                case ComponentTypes.DemWorker:
                    componentInfo.State = Enum.GetName(typeof(ComponentState), InstallationHelper.GetServiceComponentState(CommandConstants.DemServiceNameTemplate.FormatString(CommandConstants.DemRoleWorker, componentInfo.Name)));
                    break;
                case ComponentTypes.Agent:
                case ComponentTypes.vSphereAgent:
                case ComponentTypes.SqlServer:
                case ComponentTypes.VCenterServer:
                case ComponentTypes.HyperVAgent:
                case ComponentTypes.XenAgent:
                case ComponentTypes.VdiPowerShellAgent:
                case ComponentTypes.AllAgents:
                    // Every agent-like type, including SqlServer and VCenterServer, is looked up
                    // through the agent service name template filled with the component name.
                    componentInfo.State = Enum.GetName(typeof(ComponentState), InstallationHelper.GetServiceComponentState(CommandConstants.AgentServiceNameTemplate.FormatString(componentInfo.Name)));
                    break;

                case ComponentTypes.ManagementAgent:
                    // The service name is fixed, and the certificate data comes from the agent's
                    // own configured certificate instead of the registry.
                    componentInfo.State = Enum.GetName(typeof(ComponentState), InstallationHelper.GetServiceComponentState("EvteTo vCloud Automation Center Management Agent"));
                    this.SetManagementAgentPingInfoCertificateData(componentInfo);
                    break;
                case ComponentTypes.ManagerService:
                    // The manager service state can be replaced by a failover state, and its HTTPS
                    // certificate is looked up the same way as the website's.
                    componentInfo.State = this.GetManagerServiceComponentState(installedComponent);
                    SetServerComponentPingInfoCertificateData(installedComponent, componentInfo);
                    break;
                case ComponentTypes.ModelManagerWeb:
                    // The three web components differ only in the application name passed to the
                    // IIS state check; only Website also reports certificate data.
                    componentInfo.State = Enum.GetName(typeof(ComponentState), InternetInformationServiceHelper.GetWebsiteApplicationComponentState(componentInfo.Name, "Repository"));
                    break;
                case ComponentTypes.WAPI:
                    componentInfo.State = Enum.GetName(typeof(ComponentState), InternetInformationServiceHelper.GetWebsiteApplicationComponentState(componentInfo.Name, "WAPI"));
                    break;
                case ComponentTypes.Website:
                    componentInfo.State = Enum.GetName(typeof(ComponentState), InternetInformationServiceHelper.GetWebsiteApplicationComponentState(componentInfo.Name, "vcac"));
                    SetServerComponentPingInfoCertificateData(installedComponent, componentInfo);
                    break;
                case ComponentTypes.EmbeddedDatabaseVersion:
                case ComponentTypes.WindowsInstaller:
                    // These types are always reported as NotInstalled, whatever is on the machine.
                    componentInfo.State = Enum.GetName(typeof(ComponentState), (ComponentState.NotInstalled));
                    break;
                default:
                    // Any type not listed above is reported as Unknown.
                    componentInfo.State = Enum.GetName(typeof(ComponentState), ComponentState.Unknown);
                    break;
            }

            // Only components that went through metrics calculation carry CPU and memory figures;
            // for the rest, Metrics keeps its defaults.
            var computedComponentInfo = installedComponent as MeasuredComponentInfo;
            if (computedComponentInfo != null)
            {
                componentInfo.Metrics.CpuPercentage = computedComponentInfo.CpuPercentage;
                componentInfo.Metrics.Memory = computedComponentInfo.Memory;
            }

            return componentInfo;
        }

        /// <summary>
        /// Starts from the Windows service state. Only when the service is Started and its config
        /// file exists, with failover mode switched on, is the state replaced by the configured
        /// FailoverNodeState. Every other path returns the service state, logging why when
        /// something is wrong.
        /// </summary>
        private string GetManagerServiceComponentState(EvteTo.RaldaVik.ComponentHelper.ComponentInfo componentInfo)
        {
            ComponentState state = InstallationHelper.GetServiceComponentState("EvteTo vCloud Automation Center Service");
            if (state.Equals(ComponentState.Started))
            {
                string managerServiceConfigPath = Path.Combine(componentInfo.InstallDirectory, "ManagerService.exe.config");
                if (File.Exists(managerServiceConfigPath))
                {
                    try
                    {
                        bool? failoverModeStatus = CommonUtilityHelper.GetManagerServiceFailoverModeConfigSetting(managerServiceConfigPath);
                        if (!failoverModeStatus.HasValue)
                        {
                            // An unknown failover setting keeps the plain service state; a false
                            // setting reaches the same result through the final return.
                            return Enum.GetName(typeof(ComponentState), state);
                        }
                    
                        if (failoverModeStatus.Value)
                        {
                            string failoverState = CommonUtilityHelper.GetConfigurationSettingValue(managerServiceConfigPath, "FailoverNodeState");
                            ComponentState parsedFailoverState;
                            // Parsing ignores case, so "started" matches Started; Enum.TryParse
                            // also accepts numeric strings. An unparsable value is logged and the
                            // service state is kept.
                            if (Enum.TryParse(failoverState, true, out parsedFailoverState))
                            {
                                state = parsedFailoverState;
                            }
                            else
                            {
                                this.loggingService.WriteInfoFormatted(Strings.InvalidConfigValueMessage, failoverState, "FailoverNodeState", managerServiceConfigPath);
                            }
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // A failure reading the config is logged as text and the service state is
                        // still returned.
                        this.loggingService.WriteInfoFormatted(ex.ToString());
                    }
                }
                else
                {
                    this.loggingService.WriteInfoFormatted(Strings.ManagerServiceConfigFileNotFound, managerServiceConfigPath);
                }
            }

            return Enum.GetName(typeof(ComponentState), state);                     
        }

        private void SetManagementAgentPingInfoCertificateData(ComponentInfo componentInfo)
        {
            // The hash string is the certificate's hex thumbprint, taken from the agent's
            // configured certificate instead of from a store lookup.
            componentInfo.Certificate.Thumbprint = this.settings.AgentCertificate.GetCertHashString();
            DateTime expirationDate;
            // As for server components, an unparsable expiration string leaves the date unset.
            if (DateTime.TryParse(this.settings.AgentCertificate.GetExpirationDateString(), out expirationDate))
            {
                componentInfo.Certificate.ExpirationDate = expirationDate;
            }
        }

        private EnvironmentInfo CollectEnvironmentInfo()
        {
            // Third-party components are removed before metrics are calculated, so they appear
            // nowhere in the ping.
            var computedComponents = MetricsUtility.CalculateComponentMetrics(Utility.GetInstalledComponents().Where(component => !component.IsThirdPartyComponent()));

            // ToList materializes every conversion now, so service, IIS and registry lookups all
            // run during the ping call.
            var computedComponentsData = computedComponents.Select(c => this.ConvertComponentInfo(c)).ToList();

            var computedDrivesData = MetricsUtility.CalculateMachineDrivesMeasure().Select(m => ConvertDriveMeasure(m)).ToList();
            var computedMemoryData = ConvertMemoryMeasure(MetricsUtility.CalculateMachineMemoryMeasure());
            var computedProcessors = ConvertProcessorMeasure(MetricsUtility.CalculateMachineProcessorMeasure(500));
            // Latency is measured for the same filtered component set whose info is sent above.
            var computedLatencyInfo = MetricsUtility.CalculateLatencyMeasure(computedComponents).Select(m => ConvertLatencyMeasure(m)).ToList();

            string fullHostName = InstallationHelper.FullHostName;

            // The agent reports its own version from the measured component list; if it is absent
            // there or has no version, "N/A" is sent.
            MeasuredComponentInfo managementAgentComponent = computedComponents.FirstOrDefault(component => component.ComponentType == ComponentTypes.ManagementAgent);
            string managementAgentVersion = managementAgentComponent != null && managementAgentComponent.Version != null ? managementAgentComponent.Version.ToString() : NotAvailable;

            // The configured polling interval travels with the snapshot, so every ping carries it
            // to the endpoint.
            return new EnvironmentInfo(
                managementAgentVersion,
                computedComponentsData,
                computedMemoryData,
                computedProcessors,
                computedDrivesData,
                computedLatencyInfo,
                fullHostName,
                this.settings.PollingInterval);
        }
        #endregion
    }
}
