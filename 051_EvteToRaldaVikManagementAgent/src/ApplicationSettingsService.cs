/*
 * Reads and writes the agent's persisted settings through one configuration section named
 * agentConfiguration, which it gets from the injected IConfigurationManagerWrapper. Each property
 * getter fetches the section under a static lock and returns a value from it. Each setter fetches
 * the section, changes one field and saves the section before releasing the lock, so two locked
 * accesses never interleave. The machine's SMBIOS UUID, read through WMI, is stored on first read
 * and later compared with the live value to detect a cloned agent. A timer started in the
 * constructor asks the wrapper to back up the configuration every hour until Dispose stops it.
 */
namespace EvteTo.RaldaVik.Management.Agent
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Management;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Management.Agent.Configuration;
    using EvteTo.Cafe;
    using EvteTo.Cafe.ManagementEndpointTypes;
    using ComponentInfo = EvteTo.RaldaVik.ComponentHelper.ComponentInfo;

    /// <summary>
    /// Provides access to the management agent persisted settings.
    /// </summary>
    public class ApplicationSettingsService : IApplicationSettingsService, IDisposable
    {
        /// <summary>
        /// The client settings section name.
        /// </summary>
        private const string ConfigSectionName = "agentConfiguration";

        /// <summary>
        /// Static, so every instance of the service serializes its section reads and writes on the
        /// same lock, not only the calls made through one instance.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Backup timer.
        /// </summary>
        private Timer backupTimer;

        /// <summary>
        /// The agent component information.
        /// </summary>
        private Lazy<ComponentInfo> managementAgentComponent = new Lazy<ComponentInfo>(
            () =>
            {
                // PublicationOnly lets several threads run this factory at once on first access,
                // and the first result to finish is kept for all of them. An exception is not
                // cached, so a later read tries again.
                return Utility.RetrieveManagementAgentComponentInformation();
            },
            LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Whether the instance has been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The wrapper for the System ConfigurationManager class.
        /// </summary>
        private IConfigurationManagerWrapper configManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSettingsService"/> class.
        /// </summary>
        /// <param name="configManager">The IConfigurationManagerWrapper.</param>
        public ApplicationSettingsService(IConfigurationManagerWrapper configManager)
        {
            this.configManager = configManager;
            // A due time of zero makes the first backup run right away on a thread-pool thread,
            // and the one-hour period repeats it until Dispose.
            this.backupTimer = new Timer(this.BackupConfiguration, null, new TimeSpan(0L), new TimeSpan(1, 0, 0));
        }

        /// <summary>
        /// Gets or sets the agent identifier.
        /// </summary>
        public string AgentIdentifier
        {
            get
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    // The section is fetched again on every read rather than held in a field, so
                    // the value comes from whatever the wrapper returns now.
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    return section.Id;
                }
            }

            set
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    section.Id = value;
                    // Saving inside the lock makes the fetch, change and save one step with
                    // respect to the other locked accessors.
                    this.configManager.SaveSection(section);
                }
            }
        }

        /// <summary>
        /// Gets the agent component information.
        /// </summary>
        public ComponentInfo AgentInformation
        {
            get
            {
                return this.managementAgentComponent.Value;
            }
        }

        /// <summary>
        /// Gets or sets the the the command Id the management Agent executed last.
        /// </summary>
        public string CurrentCommandId
        {
            get
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    return section.LastCommandId;
                }
            }

            set
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    section.LastCommandId = value;
                    this.configManager.SaveSection(section);
                }
            }
        }


        /// <summary>
        /// Gets or sets the the command restart status of the command the management Agent executed last.
        /// </summary>
        public CommandStatus? CurrentCommandRestartStatus
        {
            get
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    // The section stores the status as an enum name string and parses it back, so
                    // a blank stored value reads as null.
                    return section.LastCommandRestartStatus;
                }
            }

            set
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    // Null clears the stored status; any other value is written as its
                    // CommandStatus name.
                    section.LastCommandRestartStatus = value;
                    this.configManager.SaveSection(section);
                }
            }
        }

        /// <summary>
        /// Gets or sets the SMBios UUID of the machine where agent is running.
        /// </summary>
        public string MachineUuid
        {
            get
            {
                ManagementAgentConfigurationSection section;
                string configMachineUuid;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    configMachineUuid = section.MachineUuid;

                    // A blank stored UUID is replaced by the live SMBIOS UUID and saved. Later
                    // reads then return the stored value even if the hardware changes.
                    if (string.IsNullOrWhiteSpace(configMachineUuid))
                    {
                        configMachineUuid = GetMachineSMBiosUuid();
                        // This calls the setter while the lock is already held. C# locks are
                        // reentrant for the same thread, so it does not deadlock. If WMI answers
                        // no row, null is stored and the next read queries again.
                        MachineUuid = configMachineUuid;
                    }

                    return configMachineUuid;
                }
            }

            set
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    section.MachineUuid = value;
                    this.configManager.SaveSection(section);
                }
            }
        }

        /// <summary>
        /// Gets or sets the polling interval.
        /// </summary>
        public long PollingInterval
        {
            get
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    // TotalMilliseconds is a double and is converted with rounding; for example, a
                    // stored 0:0:30 reads as 30000.
                    return System.Convert.ToInt64(section.PollingInterval.TotalMilliseconds);
                }
            }

            set
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    // The millisecond count is cast to int before the TimeSpan is built; for
                    // example, 60000 becomes 0:1:0. The section declares a range of 5 seconds to
                    // 24 hours, which is 5000 to 86400000 milliseconds.
                    section.PollingInterval = new TimeSpan(0, 0, 0, 0, (int)value);
                    this.configManager.SaveSection(section);
                }
            }
        }

        /// <summary>
        /// Gets or sets the uris of the management endpoints.
        /// </summary>
        public IEnumerable<Tuple<Uri, string>> ManagementEndpoints
        {
            get
            {
                ManagementAgentConfigurationSection section;
                List<Tuple<Uri, string>> managementEndpointsUriThumbprints = null;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    managementEndpointsUriThumbprints = new List<Tuple<Uri, string>>();

                    // Entries that are not ManagementEndpointConfigurationElement are skipped. An
                    // address that is not a valid URI makes new Uri throw, which ends the read.
                    foreach (var configInstance in section.ManagementEndpoints)
                    {
                        var endpoint = configInstance as ManagementEndpointConfigurationElement;

                        if (endpoint != null)
                        {
                            managementEndpointsUriThumbprints.Add(new Tuple<Uri, string>(new Uri(endpoint.Address), endpoint.Thumbprint));
                        }
                    }

                    // A fresh list is built on each call, so callers cannot change the
                    // configuration through it; an empty collection yields an empty list.
                    return managementEndpointsUriThumbprints;
                }
            }

            set
            {
                ManagementAgentConfigurationSection section;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    // This replaces the endpoints rather than merging them: existing endpoints are
                    // removed first, and the section is saved once after all new pairs are added.
                    // Item1 is stored through Uri.ToString and Item2 as the thumbprint.
                    section.ManagementEndpoints.Clear();

                    foreach (Tuple<Uri, string> managementEndpointUriThumbprint in value)
                    {
                        section.ManagementEndpoints.Add(new ManagementEndpointConfigurationElement(managementEndpointUriThumbprint.Item1.ToString(), managementEndpointUriThumbprint.Item2));
                    }

                    this.configManager.SaveSection(section);
                }
            }
        }

        /// <summary>
        /// Gets or sets the alternative endpoint Uri.
        /// </summary>
        public Tuple<Uri, string> AlternativeEndpoint
        {
            get
            {
                ManagementAgentConfigurationSection section;
                ManagementEndpointConfigurationElement alternativeEndpointInstance;

                lock (lockObject)
                {
                    section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                    alternativeEndpointInstance = section.AlternativeEndpoint;

                    // Null is returned when the element is absent or its address is empty, which
                    // is how an unset alternative endpoint reads.
                    if (alternativeEndpointInstance != null && !string.IsNullOrEmpty(alternativeEndpointInstance.Address))
                    {
                        return new Tuple<Uri, string>(new Uri(alternativeEndpointInstance.Address), alternativeEndpointInstance.Thumbprint);
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the agent certificate.
        /// </summary>
        public X509Certificate2 AgentCertificate
        {
            get
            {
                // The subject name is a fixed prefix plus the agent identifier, and it is searched
                // in the local machine's personal store.
                var subjectName = "EvteTo Management Agent " + this.AgentIdentifier;
                var certificates = WellaNor.Common.Certificates.GetCertificates(subjectName, StoreName.My, StoreLocation.LocalMachine);
                // Exactly one match is required; none or several both throw
                // InvalidOperationException naming the identifier and the subject.
                if (certificates.Count != 1)
                {
                    throw new InvalidOperationException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        ManagementAgentResources.ManagementAgentCertificateLookupFailed,
                        this.AgentIdentifier,
                        subjectName));
                }

                return certificates[0];
            }
        }

        /// <summary>
        /// Checks if management agent is cloned, compares stored and current agent machine SMBIOS UUID.
        /// </summary>
        /// <returns>True if the agent is cloned.</returns>
        public bool CheckManagementAgentIsCloned()
        {
            // Reading MachineUuid first stores the live UUID when none is saved, so a fresh
            // install compares equal and is not reported as cloned. The comparison is ordinal, so
            // a difference in case counts as a change. When WMI gives no UUID and none is stored,
            // both sides are null and the result is false.
            return !string.Equals(this.MachineUuid, GetMachineSMBiosUuid(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Update the config file of the cloned management agent with new agent identifier and machine UUID.
        /// </summary>
        /// <param name="newAgentIdentifier">New management agent identifier.</param>
        public void UpdateClonedAgentConfiguration(string newAgentIdentifier)
        {
            // Each assignment takes the lock and saves the section on its own, so the identifier
            // and the UUID are written in two separate saves, identifier first.
            this.AgentIdentifier = newAgentIdentifier;
            this.MachineUuid = GetMachineSMBiosUuid();
        }

        /// <summary>
        /// Clears current command configuration properties lastCommandRestartStatus and lastCommandId.
        /// </summary>
        public void ClearCurrentCommandConfiguration()
        {
            ManagementAgentConfigurationSection section;

            lock (lockObject)
            {
                section = this.configManager.GetSection<ManagementAgentConfigurationSection>(ConfigSectionName);
                // Both fields are cleared together and written in a single save.
                section.LastCommandId = null;
                section.LastCommandRestartStatus = null;
                this.configManager.SaveSection(section);
            }
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="disposing">disposing flag.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing, and only a disposing call stops
            // the backup timer.
            if (!this.disposed)
            {
                if (disposing && this.backupTimer != null)
                {
                    this.backupTimer.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Retrieves the SMBios UUID of the machine where agent is installed.
        /// </summary>
        /// <returns>SMBios UUID of the machine.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        private static string GetMachineSMBiosUuid()
        {
            // This WMI query asks for the SMBIOS UUID exposed by Win32_ComputerSystemProduct.
            var queryText = "SELECT uuid from Win32_ComputerSystemProduct";
            string machineSMBiosUuid = null;
            
            using (var searcher = new ManagementObjectSearcher(queryText))
            {
                ManagementObjectCollection collection;
                try
                {
                    collection = searcher.Get();
                }
                catch (NotImplementedException)
                {
                    // A platform without WMI (Mono) answers no row.
                    return null;
                }

                // If several rows come back, the last one wins; if none come back, the result
                // stays null.
                foreach (ManagementObject systemInfo in collection)
                {
                    machineSMBiosUuid = (string)systemInfo["uuid"];
                }
            }

            return machineSMBiosUuid;
        }

        /// <summary>
        /// This is the timer callback; it ignores the state argument and hands the backup to the
        /// wrapper without taking lockObject.
        /// </summary>
        private void BackupConfiguration(object state)
        {
            this.configManager.BackupConfiguration();
        }
    }
}
