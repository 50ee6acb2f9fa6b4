/*
 * Tests two jobs of the management agent commands. The support bundle command finds the agent's
 * install folder through a registry key, zips its log files and records unreachable event logs.
 * The upload client accepts only the server certificate whose thumbprint the agent's configuration
 * file gives. Both tests point the registry at a fresh temp folder with MONO_REGISTRY_PATH and
 * write InstallRootPath into the agent key, so each command reads its files from that test's temp
 * root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using EvteTo.Cafe;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using Microsoft.Win32;
using WellaNor.Common;
using WellaNor.Common.Client;
using Xunit;

namespace EvteTo.RaldaVik.Management.Commands.LogBundling.Tests
{
    public class LogBundleCommandTests
    {
        /// <summary>
        /// The key both tests write InstallRootPath into; the commands take the agent's folder from
        /// it.
        /// </summary>
        private const string AgentKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent";

        [Fact]
        public void LogBundleZipsTheLogsOfTheInstalledComponents()
        {
            // A unique root per run keeps the registry and files of different runs apart.
            var root = Path.Combine(Path.GetTempPath(), "log-bundle-" + Guid.NewGuid().ToString("N"));
            var installDir = Directory.CreateDirectory(Path.Combine(root, "Agent")).FullName;
            File.WriteAllText(Path.Combine(installDir, "agent.log"), "agent log line");
            // A non-log file beside the log shows that the bundle picks files rather than copying
            // the folder.
            File.WriteAllText(Path.Combine(installDir, "agent.dll"), "not collected");
            // An own registry, in which the management agent is installed in installDir.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            using (var key = Registry.LocalMachine.CreateSubKey(AgentKey))
            {
                key.SetValue("InstallRootPath", installDir);
            }

            // Run through the command interface with no parameters and a minimal context, as the
            // agent would call it.
            ICommand command = new SupportBundleCommand();
            var result = command.Execute(new Context(), new List<ICommandParameter>());

            // On failure the message lists each error's technical information.
            Assert.True(result.IsSuccessful, string.Join(Environment.NewLine, result.Errors.Select(e => e.TechnicalInformation)));
            // The bundle comes back as base64 text under the output key "bundle"; decoding gives
            // the zip bytes.
            var bundle = Convert.FromBase64String(result.Outputs.Single(o => o.Key == "bundle").Value);
            using (var zip = new ZipArchive(new MemoryStream(bundle)))
            {
                // Single also asserts that exactly one entry has this name.
                var agentLog = zip.Entries.Single(e => e.Name == "agent.log");
                using (var reader = new StreamReader(agentLog.Open()))
                {
                    Assert.Equal("agent log line", reader.ReadToEnd());
                }

                Assert.DoesNotContain(zip.Entries, e => e.Name == "agent.dll");
                // Event logs that cannot be reached are listed in the collection errors file
                // rather than failing the command.
                Assert.Contains(zip.Entries, e => e.FullName == "EventLogs/");
                // The errors file must name the Application event log that could not be read.
                using (var reader = new StreamReader(zip.Entries.Single(e => e.FullName == "LogCollectionErrors.txt").Open()))
                {
                    Assert.Contains("'Application'", reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// The log bundle upload client trusts the appliance certificate whose thumbprint the agent's
        /// configuration gives, and not another self-signed one.
        /// </summary>
        [Fact]
        public void UploadClientTrustsOnlyTheConfiguredApplianceCertificate()
        {
            // One folder serves as both registry root and install root.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "log-upload-" + Guid.NewGuid().ToString("N"))).FullName;
            // The id goes into both certificate subjects, the agent configuration and the cleanup
            // name, tying this run's certificates together.
            var id = Guid.NewGuid().ToString();
            var appliance = Certificates.CreateSelfSignedCertificate("Appliance " + id, TimeSpan.FromDays(1));
            var other = Certificates.CreateSelfSignedCertificate("Other " + id, TimeSpan.FromDays(1));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(AgentKey))
                {
                    key.SetValue("InstallRootPath", root);
                }

                // The agent configuration sits in the install root and lists one endpoint,
                // carrying the appliance certificate's thumbprint.
                new XDocument(new XElement("configuration", new XElement("agentConfiguration", new XAttribute("id", id),
                    new XElement("managementEndpoints", new XElement("endpoint", new XAttribute("address", "https://va.example.com:5480/"), new XAttribute("thumbprint", appliance.Thumbprint))))))
                    .Save(Path.Combine(root, "EvteTo.RaldaVik.Management.Agent.exe.Config"));

                // The host name matches the endpoint address in the configuration.
                using (var client = CommandUtils.GenerateManagementEndpointClient("va.example.com"))
                {
                    // Mono's WebRequestHandler does not call its per-handler check, so the client's check is called here.
                    var httpClient = ((IManagementEndpointClient)client).HttpClient;
                    // Takes the client's handler from HttpMessageInvoker's single non-public field
                    // of type HttpMessageHandler; Single throws if there is not exactly one.
                    var handler = (ServerAuthenticationMessageHandler)typeof(HttpMessageInvoker)
                        .GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Single(f => f.FieldType == typeof(HttpMessageHandler)).GetValue(httpClient);
                    // Both errors a self-signed certificate raises are passed, so acceptance rests
                    // on the thumbprint alone.
                    var errors = SslPolicyErrors.RemoteCertificateChainErrors | SslPolicyErrors.RemoteCertificateNameMismatch;

                    Assert.True(handler.ServerCertificateValidation(null, appliance, null, errors));
                    // A certificate that is not trusted is rejected with an exception, not with
                    // false.
                    Assert.Throws<UntrustedCertificateException>(() => handler.ServerCertificateValidation(null, other, null, errors));
                }
            }
            finally
            {
                // Runs even when an assertion fails, removing both test certificates and any
                // certificate named with this run's id from the machine store.
                Certificates.RemoveCertificate(appliance, StoreName.My, StoreLocation.LocalMachine);
                Certificates.RemoveCertificate(other, StoreName.My, StoreLocation.LocalMachine);
                Certificates.RemoveCertificates("EvteTo Management Agent " + id, StoreName.My, StoreLocation.LocalMachine);
            }
        }

        /// <summary>
        /// A context with an empty thumbprint, no endpoints and the test's own folder as install
        /// location.
        /// </summary>
        private sealed class Context : IExecutionContext
        {
            public string Identifier => "log-bundle-test";

            public string Thumbprint => string.Empty;

            public string InstallLocation => AppDomain.CurrentDomain.BaseDirectory;

            public ManagementEndpoint AlternativeEndpoint => new ManagementEndpoint();

            public IList<ManagementEndpoint> Endpoints => new List<ManagementEndpoint>();
        }
    }
}
