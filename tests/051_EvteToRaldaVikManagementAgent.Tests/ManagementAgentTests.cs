/*
 * Runs a management agent end to end. The RunningAgent class fixture sets the agent up as its
 * installation would, points it at an ApplianceStandIn over TLS and starts it. Each test queues a
 * command on the ApplianceStandIn and polls until the agent posts a final report, a JObject whose
 * cmdStatus has moved past PROCESSING to COMPLETED, FAILED or REJECTED. Tests that need the
 * machine in a certain state write registry keys, files or environment variables first and remove
 * them in finally blocks, because one agent and one registry serve every test of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using EvteTo.Appliance.StandIn;
using EvteTo.RaldaVik.Management.Agent;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Unity;
using WellaNor.Common;
using Xunit;

namespace EvteTo.RaldaVik.Management.Agent.Tests
{
    /// <summary>
    /// The agent as its service starts it (ManagementAgent from its Unity container), against the appliance
    /// stand-in behind TLS, running the add-ins laid out beside the agent by its build.
    /// </summary>
    public class ManagementAgentTests : IClassFixture<ManagementAgentTests.RunningAgent>
    {
        /// <summary>
        /// The one fixture instance xUnit creates for the class, shared by all its tests.
        /// </summary>
        private readonly RunningAgent agent;

        public ManagementAgentTests(RunningAgent agent)
        {
            this.agent = agent;
        }

        [Fact]
        public void QueuedCommandIsRunThroughThePipelineAndReportedFinished()
        {
            // QueueCommand returns the Guid that the agent's reports are matched by; command
            // parameters travel as string pairs.
            var id = agent.Appliance.QueueCommand(agent.Id, "run-validations",
                new Dictionary<string, string> { ["ValidationsList"] = "RaldaVikWebAddress", ["RaldaVikWebAddress"] = "localhost" });

            var report = agent.WaitForFinalReport(id);

            Assert.Equal("COMPLETED", (string)report["cmdStatus"]);
            Assert.Contains("Command executed successfully", (string)report["resultMsg"]);
            // The first update is PROCESSING, so the agent reports the start of a command before
            // its outcome.
            Assert.Equal("PROCESSING", (string)agent.Appliance.GetCommandUpdates(id).First()["cmdStatus"]);
        }

        [Fact]
        public void CommandFailingOnItsInputIsReportedFailedWithItsError()
        {
            var id = agent.Appliance.QueueCommand(agent.Id, "run-validations",
                new Dictionary<string, string> { ["ValidationsList"] = "NoSuchValidation" });

            var report = agent.WaitForFinalReport(id);

            Assert.Equal("FAILED", (string)report["cmdStatus"]);
            // The errors field is searched as JSON text, whatever its structure.
            Assert.Contains("NoSuchValidation", report["errors"].ToString());
        }

        [Fact]
        public void UnknownCommandIsReportedAsAnError()
        {
            var id = agent.Appliance.QueueCommand(agent.Id, "no-such-command");

            var report = agent.WaitForFinalReport(id);

            // An unknown command name ends as REJECTED rather than FAILED, and the message echoes
            // the name.
            Assert.Equal("REJECTED", (string)report["cmdStatus"]);
            Assert.Contains("no-such-command", (string)report["resultMsg"]);
        }

        [Fact]
        public void ChangeComponentStateListsTheComponentTypesItTakes()
        {
            // Queues a Stop for the given component type and returns the whole final report as
            // JSON text, so any of its fields can be searched.
            Func<string, string> changeState = type => agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "change-component-state",
                new Dictionary<string, string> { ["COMPONENT_TYPE"] = type, ["OPERATION"] = "Stop" })).ToString();

            // The bare Dem is not in the list; the refusal names the list.
            Assert.Contains("must be Agent, HyperVAgent, WapAgent, Proxy, WebAgent, WMIAgent, XenAgent, VdiPowerShellAgent, DemOrchestrator, " +
                "DemWorker, ManagementAgent, ManagerService, ModelManagerWeb, VdiSite, Website.", changeState("Dem"));
            Assert.Contains("componets of type ModelManagerWeb.", changeState("ModelManagerWeb"));
            // Lowercase "website" is answered as type Website, so the type name is matched without
            // regard to case.
            Assert.Contains("componets of type Website.", changeState("website"));
        }

        [Fact]
        public void WebsiteStartedByOneCommandIsStoppedByTheNext()
        {
            // A server configuration listing one site, "portal", which APPLICATIONHOST_CONFIG
            // points to and the registry value below names as the Website component's site.
            var file = System.IO.Path.Combine(agent.CreateFolder(), "applicationHost.config");
            System.IO.File.WriteAllText(file, "<configuration><system.applicationHost><sites><site name='portal' /></sites></system.applicationHost></configuration>");
            // The variable is process-wide, so the finally block clears it again.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", file);
            const string WebsiteKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server\Website";
            using (var key = Registry.LocalMachine.CreateSubKey(WebsiteKey))
            {
                key.SetValue("WebsiteName", "portal");
            }

            try
            {
                // Returns only output.executionOutput of the final report for the given operation.
                Func<string, string> changeState = operation => (string)agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "change-component-state",
                    new Dictionary<string, string> { ["COMPONENT_TYPE"] = "Website", ["OPERATION"] = operation }))["output"]["executionOutput"];

                // Start runs first: the Stop that follows acts on the site this Start left
                // running.
                Assert.Contains("portal were successfully started", changeState("Start"));
                Assert.Contains("portal were successfully stopped", changeState("Stop"));
            }
            finally
            {
                // Removes the key so later tests see no Website component.
                Registry.LocalMachine.DeleteSubKeyTree(WebsiteKey);
                Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
            }
        }

        [Fact]
        public void PingCarriesTheMachineMetrics()
        {
            // The agent pings on its own schedule, so this waits for the first ping the
            // ApplianceStandIn has recorded for this agent.
            var ping = agent.WaitFor(() => agent.Appliance.GetPings(agent.Id).FirstOrDefault());

            Assert.True((long)ping["memory"]["total"] > 0);
            Assert.True((long)ping["memory"]["free"] > 0);
            Assert.NotNull(ping["processor"]["cpuPercentage"]);
            Assert.Contains(ping["drives"], drive => (long)drive["size"] > 0);
            // 5000 ms is the pollingInterval "00:00:05" that RunningAgent writes into the agent's
            // configuration.
            Assert.Equal(5000L, (long)ping["managementAgentPollingInterval"]);
        }

        [Fact]
        public void ManagerServiceAddressIsReadFromTheConfigurationOfTheInstalledDem()
        {
            // A DEM configuration holding one client endpoint. The agent finds its folder through
            // the InstallDir value under a per-instance subkey (DEM-1) and reports that endpoint's
            // address.
            var demFolder = agent.CreateFolder();
            System.IO.File.WriteAllText(System.IO.Path.Combine(demFolder, "WellaNor.DEM.exe.config"),
                "<configuration><system.serviceModel><client><endpoint address='https://ms.example.test/VMPS' contract='Provision' />" +
                "</client></system.serviceModel></configuration>");
            const string DemKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center DEM";
            using (var key = Registry.LocalMachine.CreateSubKey(DemKey + @"\DEM-1"))
            {
                key.SetValue("InstallDir", demFolder);
            }

            try
            {
                var report = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "get-manager-service-address"));

                Assert.Equal("COMPLETED", (string)report["cmdStatus"]);
                Assert.Equal("https://ms.example.test/VMPS", (string)report["output"]["ManagerServiceAddress"]);
            }
            finally
            {
                // Deleting the parent key removes the DEM-1 subkey with it.
                Registry.LocalMachine.DeleteSubKeyTree(DemKey);
            }
        }

        [Fact]
        public void ReinitiateTrustThatCannotFindTheModelManagerWebIsReportedFailed()
        {
            const string WebKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server\ModelManagerWeb";
            // A ModelManagerWeb site name is registered without any install folder, which is what
            // makes the command fail.
            using (var key = Registry.LocalMachine.CreateSubKey(WebKey))
            {
                key.SetValue("WebsiteName", "portal");
            }

            try
            {
                var report = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "reinitiate-trust-with-appliance",
                    new Dictionary<string, string> { ["TrustedThumbprints"] = "AB:CD" }));

                Assert.Equal("FAILED", (string)report["cmdStatus"]);
                Assert.Contains("The Model Manager Web installation folder was not found.", report["errors"].ToString());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(WebKey);
            }
        }

        [Fact]
        public void HotfixIsDownloadedFromTheTrustedApplianceAndExtracted()
        {
            // The ApplianceStandIn serves the hotfix file from this folder.
            agent.Appliance.InstallerFolder = agent.CreateFolder();
            using (var zip = System.IO.Compression.ZipFile.Open(System.IO.Path.Combine(agent.Appliance.InstallerFolder, "hotfix-1.zip"), System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new System.IO.StreamWriter(zip.CreateEntry("readme.txt").Open()))
            {
                // Leaving both using blocks closes the entry and then the archive, so the zip is
                // complete before the agent downloads it.
                writer.Write("hotfix 1");
            }

            var report = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "vra-hotfix-download",
                new Dictionary<string, string> { ["HotfixFileName"] = "hotfix-1.zip" }));

            Assert.Equal("COMPLETED", (string)report["cmdStatus"]);
            // The report's HotfixExtractPath names the folder the archive was unpacked into.
            Assert.Equal("hotfix 1", System.IO.File.ReadAllText(System.IO.Path.Combine((string)report["output"]["HotfixExtractPath"], "readme.txt")));
        }

        [Fact]
        public void MaintenanceModeIsStoredAndReadBack()
        {
            // The three commands run in order: enable, then a status query that must see the
            // enabled state, then an invalid NewState.
            var enabled = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "toggle-raldavik-maintenance-mode",
                new Dictionary<string, string> { ["NewState"] = "Enabled" }));
            var status = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "toggle-raldavik-maintenance-mode",
                new Dictionary<string, string> { ["GetStatusOnly"] = "true" }));
            var invalid = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "toggle-raldavik-maintenance-mode",
                new Dictionary<string, string> { ["NewState"] = "Sometimes" }));

            Assert.Equal("COMPLETED", (string)enabled["cmdStatus"]);
            Assert.Contains("Maintenance mode was successfully enabled.", (string)status["output"]["executionOutput"]);
            Assert.Equal("FAILED", (string)invalid["cmdStatus"]);
            // The unaccepted state value is echoed in the failure message.
            Assert.Contains("Sometimes", (string)invalid["resultMsg"]);
        }

        [Fact]
        public void PrerequisiteChecksOfAComponentAreRunAndTheirResultsReturned()
        {
            var report = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "run-prereq",
                new Dictionary<string, string> { ["Components"] = "Database" }));

            // MSDTC has nothing behind it off Windows, so the command fails with that check's error.
            Assert.Equal("FAILED", (string)report["cmdStatus"]);
            // PrereqCheckerResults is a JSON string with one entry per rule; MemoryRequirement is
            // among them even though the command as a whole failed.
            Assert.Contains("\"RuleName\":\"MemoryRequirement\"", (string)report["output"]["PrereqCheckerResults"]);
            Assert.Contains("Prerequisite 'MSDTC' failed", (string)report["resultMsg"]);
        }

        [Fact]
        public void UpgradeInValidationModeOnlyValidates()
        {
            // A machine without a pending rename, as Windows keeps it.
            foreach (var name in new[] { "ComputerName", "ActiveComputerName" })
            {
                // ComputerName and ActiveComputerName hold the same name, which is how an
                // unchanged name looks.
                using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\ComputerName\" + name))
                {
                    key.SetValue("ComputerName", "AGENTHOST");
                }
            }

            // The same command runs twice, once with ValidationMode and once without; only the
            // second searches for components to upgrade.
            var validation = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "upgrade-agent",
                new Dictionary<string, string> { ["ValidationMode"] = "true" }));
            var upgrade = agent.WaitForFinalReport(agent.Appliance.QueueCommand(agent.Id, "upgrade-agent"));

            Assert.Equal("COMPLETED", (string)validation["cmdStatus"]);
            Assert.Contains("Validating the current environment for errors.", (string)validation["output"]["executionOutput"]);
            // In validation mode the run stops before any component search.
            Assert.DoesNotContain("components found", (string)validation["output"]["executionOutput"]);
            Assert.Contains("There is no Agent components found which can be applied for upgrade", (string)upgrade["output"]["executionOutput"]);
        }

        /// <summary>
        /// The installed agent: its certificate in the machine store, its install key in the registry (Mono's,
        /// kept in a temporary folder), its configuration pointing at the stand-in, and the agent started.
        /// </summary>
        public sealed class RunningAgent : IDisposable
        {
            /// <summary>
            /// Install key under the agent's registry, which the agent reads for InstallRootPath.
            /// </summary>
            private const string InstallKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent";
            /// <summary>
            /// Unique per fixture. It holds the Mono registry, and with the "-files" suffix it is
            /// also the root for CreateFolder.
            /// </summary>
            private readonly string registry = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "agent-registry-" + Guid.NewGuid().ToString("N"));
            private readonly X509Certificate2 agentCertificate;
            private readonly X509Certificate2 applianceCertificate;
            private readonly ManagementAgent managementAgent;

            public RunningAgent()
            {
                Id = Guid.NewGuid().ToString();
                // Must be set before the first Registry access, so that every key below lands in
                // the temporary folder.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
                using (var key = Registry.LocalMachine.CreateSubKey(InstallKey))
                {
                    // The test's base directory, where the build lays out the add-ins beside the
                    // agent.
                    key.SetValue("InstallRootPath", AppDomain.CurrentDomain.BaseDirectory);
                }

                agentCertificate = CreateAgentCertificate("EvteTo Management Agent " + Id);
                applianceCertificate = Certificates.CreateSelfSignedCertificate("Appliance " + Id, TimeSpan.FromDays(1));
                // The appliance's certificate is removed from LocalMachine\My, so that store holds
                // only this fixture's agent certificate.
                Certificates.RemoveCertificate(applianceCertificate, StoreName.My, StoreLocation.LocalMachine);

                // Mono's WebRequestHandler never calls the agent's own certificate check (its per-handler
                // callback), so the stand-in's certificate is trusted process-wide, by the thumbprint configured.
                ServicePointManager.ServerCertificateValidationCallback =
                    (sender, certificate, chain, errors) => certificate.GetCertHashString() == applianceCertificate.Thumbprint;

                Appliance = new ApplianceStandIn();
                Appliance.Start();
                // StartTls returns the address that goes into the agent's configuration below.
                var address = Appliance.StartTls(applianceCertificate);

                // The agent's configuration as its installation writes it: its id and the appliance's address and
                // certificate thumbprint (also as alternativeEndpoint: Mono writes an absent one back empty).
                var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                // The configuration file is rewritten before the agent is resolved, so the agent
                // reads the new id, polling interval and endpoints.
                var config = XDocument.Load(file);
                // The same attribute objects go into both elements; LINQ to XML copies an
                // attribute that already has a parent.
                var endpoint = new object[] { new XAttribute("address", address), new XAttribute("thumbprint", applianceCertificate.Thumbprint) };
                config.Root.Element("agentConfiguration").ReplaceWith(new XElement("agentConfiguration",
                    new XAttribute("id", Id), new XAttribute("pollingInterval", "00:00:05"),
                    new XElement("managementEndpoints", new XElement("endpoint", endpoint)),
                    new XElement("alternativeEndpoint", endpoint)));
                config.Save(file);

                // Resolved from the container the service uses. Start must return true, and
                // Dispose stops the agent again.
                managementAgent = ContainerManager.Container.Resolve<ManagementAgent>();
                Assert.True(managementAgent.Start());
            }

            public string Id { get; }

            /// <summary>A new folder under the agent's temporary folder.</summary>
            public string CreateFolder()
            {
                // Each call creates a new folder under registry + "-files", which Dispose deletes.
                return System.IO.Directory.CreateDirectory(System.IO.Path.Combine(registry + "-files", Guid.NewGuid().ToString("N"))).FullName;
            }

            public ApplianceStandIn Appliance { get; }

            /// <summary>The last report of a command once it is no longer running.</summary>
            public JObject WaitForFinalReport(Guid commandId)
            {
                // Yields null while only PROCESSING updates exist, which keeps WaitFor polling.
                return WaitFor(() => Appliance.GetCommandUpdates(commandId).LastOrDefault(u => (string)u["cmdStatus"] != "PROCESSING"));
            }

            public T WaitFor<T>(Func<T> probe) where T : class
            {
                // Probes every 200 ms for up to 60 s, which is about 300 tries. The deadline is
                // checked before each probe.
                for (var deadline = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < deadline; Thread.Sleep(200))
                {
                    var value = probe();
                    if (value != null)
                    {
                        return value;
                    }
                }

                throw new TimeoutException("The agent did not report in time.");
            }

            public void Dispose()
            {
                // The agent is stopped before the ApplianceStandIn is disposed, so it is no longer
                // polling once the server goes away.
                managementAgent.Stop();
                Appliance.Dispose();
                ServicePointManager.ServerCertificateValidationCallback = null;
                Certificates.RemoveCertificate(agentCertificate, StoreName.My, StoreLocation.LocalMachine);
                // Opening the container named by the certificate's hash reaches the key persisted
                // in CreateAgentCertificate. With PersistKeyInCsp false, Clear deletes that
                // container.
                using (var key = new RSACryptoServiceProvider(MonoKeyContainer(agentCertificate)))
                {
                    key.PersistKeyInCsp = false;
                    key.Clear();
                }

                // Deletes the temporary registry, then the files folder if any test created one.
                System.IO.Directory.Delete(registry, true);
                if (System.IO.Directory.Exists(registry + "-files"))
                {
                    System.IO.Directory.Delete(registry + "-files", true);
                }
            }

            /// <summary>
            /// The agent's certificate, made as its installation makes it (it lands in LocalMachine\My). Mono's
            /// store keeps no private key with a certificate it is given, so the key is put where Mono's store
            /// looks for it (a machine key container named by the certificate's hash).
            /// </summary>
            private static X509Certificate2 CreateAgentCertificate(string subject)
            {
                var certificate = Certificates.CreateSelfSignedCertificate(subject, TimeSpan.FromDays(1));
                using (var key = new RSACryptoServiceProvider(MonoKeyContainer(certificate)))
                {
                    key.PersistKeyInCsp = true;
                    // ExportParameters(true) includes the private part, which is copied into the
                    // persisted container.
                    key.ImportParameters(((RSA)certificate.PrivateKey).ExportParameters(true));
                }

                return certificate;
            }

            private static CspParameters MonoKeyContainer(X509Certificate2 certificate)
            {
                // Named by the SHA-512 of the certificate's to-be-signed part: 64 bytes become 128
                // uppercase hex characters once BitConverter's hyphens are removed.
                var toBeSigned = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.RawData).GetTbsCertificate();
                using (var sha512 = SHA512.Create())
                {
                    return new CspParameters
                    {
                        KeyContainerName = BitConverter.ToString(sha512.ComputeHash(toBeSigned)).Replace("-", string.Empty),
                        Flags = CspProviderFlags.UseMachineKeyStore,
                    };
                }
            }
        }
    }
}
