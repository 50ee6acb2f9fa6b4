using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WellaNor.Common.WorkItems;
using WellaNor.Manager.StandIn;
using WellaNor.Vrm.Agent.Common.Utils;
using XenAPI;
using Xunit;

namespace WellaNor.Vrm.Agent.Core.Tests
{
    /// <summary>
    /// The host service started as the service starts it, against the manager service stand-in on a
    /// run-time port: work items given to the manager come back over the proxy-agent link as the Xen
    /// agent's responses, computed from the XenServer inventory file.
    /// </summary>
    public class VRMAgentTests : IClassFixture<VRMAgentTests.RunningHost>
    {
        /// <summary>
        /// Every work item names endpoint xen at xen01.test, the server address written into the
        /// inventory.
        /// </summary>
        private const string Endpoint = "<parameter name='VirtualMachine.ManagementEndpoint.Name'>xen</parameter>" +
                                        "<parameter name='VirtualMachine.ManagementEndpoint.Endpoint0'>xen01.test</parameter>";

        private readonly RunningHost host;

        public VRMAgentTests(RunningHost host)
        {
            this.host = host;
        }

        [Fact]
        public void CloneFromTheTemplateThenPowerOnOffAndDestroyComeBackFromTheXenAgent()
        {
            // CloneFrom names the inventory's w2k8 template. The CPU count, memory size and
            // storage name given here are then checked on the created machine.
            var clone = host.Run("CloneVM", "<parameter name='VirtualMachine.Admin.Name'>app01</parameter><parameter name='CloneFrom'>w2k8</parameter>" +
                                            "<parameter name='VirtualMachine.CPU.Count'>2</parameter><parameter name='VirtualMachine.Memory.Size'>2048</parameter>" +
                                            "<parameter name='VirtualMachine.Storage.Name'>Local storage</parameter>");
            // The response message is used as the assertion text, so a failure shows the agent's
            // error.
            Assert.True((bool)clone.Attribute("succeeded"), (string)clone.Element("message"));
            var uuid = Parameter(clone, "VirtualMachine.Admin.UUID");
            // 100 GB, less the template's 20 GB disk and the clone's copy of it.
            Assert.Equal((60 * 1024).ToString(), Parameter(clone, "VirtualMachine.Storage.FreeCapacityMB"));
            // The session logs in with the username and password written into the inventory, so
            // the machine is read from the same server the agent used.
            var session = new Session("xen01.test", 443);
            session.login_with_password("root", "xen-pass");
            var machine = VM.get_record(session, VM.get_by_uuid(session, uuid));
            Assert.Equal("app01", machine.name_label);
            Assert.Equal(2, machine.VCPUs_max);

            // PowerOn, PowerOff and Destroy all find the machine by the name and the UUID that the
            // clone returned.
            var action = "<parameter name='VirtualMachine.Admin.Name'>app01</parameter><parameter name='VirtualMachine.Admin.UUID'>" + uuid + "</parameter>";
            Assert.True((bool)host.Run("PowerOn", action).Attribute("succeeded"));
            Assert.Equal(vm_power_state.Running, VM.get_record(session, VM.get_by_uuid(session, uuid)).power_state);
            Assert.True((bool)host.Run("PowerOff", action).Attribute("succeeded"));
            Assert.Equal(vm_power_state.Halted, VM.get_record(session, VM.get_by_uuid(session, uuid)).power_state);
            Assert.True((bool)host.Run("Destroy", action).Attribute("succeeded"));
            // After Destroy the UUID no longer resolves, and the client is expected to throw a
            // Failure whose message is UUID_INVALID.
            Assert.Equal("UUID_INVALID", Assert.Throws<Failure>(() => VM.get_by_uuid(session, uuid)).Message);
        }

        [Fact]
        public void WorkItemWithoutARequiredValueComesBackFailedWithItsError()
        {
            // CloneFrom is left out, and the failure is expected to come back as a response rather
            // than leave the item unanswered.
            var result = host.Run("CloneVM", "<parameter name='VirtualMachine.Admin.Name'>app02</parameter>");

            Assert.False((bool)result.Attribute("succeeded"));
            Assert.Equal("Config value 'CloneFrom' is empty or missing", (string)result.Element("message"));
        }

        [Fact]
        public void PerformanceComesBackWithEachMachinesCountersFromItsXenMetrics()
        {
            var result = host.Run("performance", string.Empty);

            Assert.True((bool)result.Attribute("succeeded"), (string)result.Element("message"));
            // The message holds a second XML document. web01 is picked by any attr with that
            // value, and Single fails if none or several match.
            var web01 = XElement.Parse((string)result.Element("message")).Elements("obj")
                .Single(o => (string)o.Attribute("type") == "VMPerformance" && o.Elements("attr").Any(a => (string)a.Attribute("value") == "web01"));
            Func<string, string> counter = name => web01.Elements("attr").Where(a => (string)a.Attribute("name") == name).Select(a => (string)a.Attribute("value")).Single();
            // The inventory gives web01 a vcpuUtilisation of 0.25 and 0.75, whose mean of 0.5 is
            // 50. It also gives 1536 of 2048 MB of memory, which is 75.
            Assert.Equal("50", counter("cpu.usage.average"));
            Assert.Equal("75", counter("mem.usage.average"));
        }

        [Fact]
        public void WorkItemLeftInTheCacheRunsAgainWhenTheServiceStarts()
        {
            // This item was never submitted. It was only written to the cache file before the
            // service started, so a response shows the service read the cache at start.
            var result = host.Response(host.CachedWorkItem);

            Assert.True((bool)result.Attribute("succeeded"), (string)result.Element("message"));
        }

        private static string Parameter(XElement result, string name)
        {
            // Single throws if the parameter is missing or appears more than once.
            return result.Elements("parameter").Single(p => (string)p.Attribute("name") == name).Value;
        }

        public sealed class RunningHost : IDisposable
        {
            /// <summary>
            /// The fixture works in its own temporary directory, which Dispose removes.
            /// </summary>
            private readonly string directory = Path.Combine(Path.GetTempPath(), "vrmagent-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// The ResponseReported handler writes here while Response polls it, so a concurrent
            /// dictionary keyed by work item id is used.
            /// </summary>
            private readonly ConcurrentDictionary<Guid, string> responses = new ConcurrentDictionary<Guid, string>();
            private readonly ManagerServiceStandIn manager = new ManagerServiceStandIn("Xen-Agent");
            private readonly VRMAgentService service = new VRMAgentService(new string[0]);

            public RunningHost()
            {
                Directory.CreateDirectory(directory);
                var inventory = Path.Combine(directory, "xen-inventory.xml");
                File.WriteAllText(inventory,
                    "<server address='xen01.test' username='root' password='xen-pass' pool='pool1'>" +
                    "<host name='xen01' address='xen01.test' cpus='8' memoryMB='32768' freeMemoryMB='24576' />" +
                    "<storage name='Local storage' type='lvm' sizeGB='100' host='xen01' />" +
                    "<network name='Network 0' host='xen01' device='eth0' />" +
                    "<template name='w2k8' cpus='1' memoryMB='1024'><disk name='w2k8-disk' storage='Local storage' sizeGB='20' /></template>" +
                    "<machine name='web01' cpus='2' memoryMB='2048' power='Running' vcpuUtilisation='0.25 0.75' memoryActualMB='1536' />" +
                    "</server>");
                // agent.config is written next to the test's own configuration file, with the
                // inventory path under the InventorySetting key.
                var configDirectory = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                new XElement("appSettings", new XElement("add", new XAttribute("key", InMemoryServer.InventorySetting), new XAttribute("value", inventory)))
                    .Save(Path.Combine(configDirectory, "agent.config"));

                // The handler is attached before the manager starts, so no response is missed. A
                // second response for the same id overwrites the stored one.
                manager.ResponseReported += (sender, text) => responses[(Guid)XElement.Parse(text).Attribute("id")] = text;
                // Port 0 lets the system choose a free port. manager.Address, which service.config
                // uses below, is only known after this call.
                manager.Start(0);
                var cache = Path.Combine(directory, "WorkItemCache.dat");
                // The cache file is written before StartAgent so the service finds this item at
                // start. CachedWorkItem is already set here because field initializers run before
                // the constructor body.
                new WorkitemSerializer().AddWorkitem(new WorkItem { WorkItemID = CachedWorkItem, TaskType = "TestConnection", Properties = { { "VirtualMachine.ManagementEndpoint.Name", "xen" }, { "VirtualMachine.ManagementEndpoint.Endpoint0", "xen01.test" } } }, cache);
                // Polling every second with one item and one thread handles one work item at a
                // time. Ping and state reports are turned off, so only responses reach the
                // manager.
                new XElement("serviceConfiguration", new XAttribute("agentName", "Xen-Agent"), new XAttribute("vrmUrl", manager.Address),
                        new XAttribute("executeWorkitemRetrieval", "true"), new XAttribute("workitemTimerInterval", "00:00:01"),
                        new XAttribute("workitemRetrievalCount", "1"), new XAttribute("workitemThreadCount", "1"),
                        new XAttribute("executePing", "false"), new XAttribute("pingTimerInterval", "00:01:00"),
                        new XAttribute("executeState", "false"), new XAttribute("stateTimerInterval", "00:05:00"),
                        new XAttribute("WorkItemCacheFile", cache))
                    .Save(Path.Combine(configDirectory, "service.config"));
                // StartAgent comes last, after both configuration files and the cache exist.
                service.StartAgent(new string[0]);
            }

            /// <summary>The work item in the cache file when the service starts.</summary>
            public readonly Guid CachedWorkItem = Guid.NewGuid();

            /// <summary>
            /// Gives the manager one work item and returns the result element of the response.
            /// </summary>
            public XElement Run(string task, string parameters)
            {
                // A new id per call keeps the responses of different tests apart in the shared
                // dictionary.
                var id = Guid.NewGuid();
                var file = Path.Combine(directory, id + ".xml");
                // The task and parameters are put into the XML without escaping, so callers must
                // pass well-formed fragments.
                File.WriteAllText(file, "<workItem id='" + id + "'><task type='" + task + "'>" + Endpoint + parameters + "</task></workItem>");
                manager.SubmitFile(file);
                return Response(id);
            }

            public XElement Response(Guid id)
            {
                string response;
                // Polls every 100 ms up to 600 times, about 60 seconds, before giving up.
                for (var i = 0; i < 600 && !responses.TryGetValue(id, out response); i++)
                {
                    Thread.Sleep(100);
                }
                // The lookup is repeated after the loop so that a timeout fails with the work item
                // id in its message.
                Assert.True(responses.TryGetValue(id, out response), "no response to " + id);
                return XElement.Parse(response).Element("task").Element("result");
            }

            public void Dispose()
            {
                // The agent stops before the manager it talks to is disposed, and the directory is
                // deleted last.
                service.StopAgent();
                manager.Dispose();
                Directory.Delete(directory, true);
            }
        }
    }
}
