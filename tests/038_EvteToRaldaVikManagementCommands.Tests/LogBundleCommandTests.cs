/*
 * Runs the support bundle command against a temporary install directory and a registry kept in its
 * own directory, then opens the base64 zip it returns. The registry key points the management
 * agent at that directory, which holds one log and one library. The zip's contents therefore show
 * which files are collected, and that unreachable event logs are reported rather than fatal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using Microsoft.Win32;
using Xunit;

namespace EvteTo.RaldaVik.Management.Commands.LogBundling.Tests
{
    public class LogBundleCommandTests
    {
        /// <summary>
        /// The management agent's key in the 32-bit view; its InstallRootPath value gives the
        /// command the directory to collect from.
        /// </summary>
        private const string AgentKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent";

        [Fact]
        public void LogBundleZipsTheLogsOfTheInstalledComponents()
        {
            // A new directory per run, so leftovers of earlier runs cannot end up in the bundle.
            var root = Path.Combine(Path.GetTempPath(), "log-bundle-" + Guid.NewGuid().ToString("N"));
            var installDir = Directory.CreateDirectory(Path.Combine(root, "Agent")).FullName;
            File.WriteAllText(Path.Combine(installDir, "agent.log"), "agent log line");
            File.WriteAllText(Path.Combine(installDir, "agent.dll"), "not collected");
            // An own registry, in which the management agent is installed in installDir.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            using (var key = Registry.LocalMachine.CreateSubKey(AgentKey))
            {
                key.SetValue("InstallRootPath", installDir);
            }

            ICommand command = new SupportBundleCommand();
            var result = command.Execute(new Context(), new List<ICommandParameter>());

            // On failure the assertion message lists each error's technical information.
            Assert.True(result.IsSuccessful, string.Join(Environment.NewLine, result.Errors.Select(e => e.TechnicalInformation)));
            // Exactly one output must be named bundle; its value is a base64 zip archive.
            var bundle = Convert.FromBase64String(result.Outputs.Single(o => o.Key == "bundle").Value);
            using (var zip = new ZipArchive(new MemoryStream(bundle)))
            {
                // Matched by file name alone, whatever folder the entry sits in inside the
                // archive.
                var agentLog = zip.Entries.Single(e => e.Name == "agent.log");
                using (var reader = new StreamReader(agentLog.Open()))
                {
                    Assert.Equal("agent log line", reader.ReadToEnd());
                }

                Assert.DoesNotContain(zip.Entries, e => e.Name == "agent.dll");
                // Event logs that cannot be reached are listed in the collection errors file
                // rather than failing the command.
                Assert.Contains(zip.Entries, e => e.FullName == "EventLogs/");
                using (var reader = new StreamReader(zip.Entries.Single(e => e.FullName == "LogCollectionErrors.txt").Open()))
                {
                    Assert.Contains("'Application'", reader.ReadToEnd());
                }
            }
        }

        private sealed class Context : IExecutionContext
        {
            public string Identifier => "log-bundle-test";

            public string Thumbprint => string.Empty;

            public string InstallLocation => AppDomain.CurrentDomain.BaseDirectory;

            /// <summary>
            /// Each getter builds a new value on every call; the command gets an empty endpoint
            /// list and a default alternative endpoint.
            /// </summary>
            public ManagementEndpoint AlternativeEndpoint => new ManagementEndpoint();

            public IList<ManagementEndpoint> Endpoints => new List<ManagementEndpoint>();
        }
    }
}
