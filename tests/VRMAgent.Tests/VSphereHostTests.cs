using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EvteTo.vSphere;
using WellaNor.Manager.StandIn;
using WellaNor.Repository.StandIn;
using Xunit;

namespace WellaNor.Vrm.Agent.Core.Tests
{
    /// <summary>
    /// The host running the vSphere agent, in an application domain of its own whose configuration
    /// names that agent (endpoint "vc1" in the repository stand-in, the manager stand-in at vrmUrl, the
    /// log in a file): a cluster and a standalone host with their machines.
    /// </summary>
    public class VSphereHostTests
    {
        /// <summary>
        /// The same address goes into the repository endpoint and into the inventory that
        /// VSphereHost registers, which is how the agent's endpoint leads to that inventory.
        /// </summary>
        private const string Url = "https://vc1.test/sdk";

        [Fact]
        public void PerformanceGivesTheMachinesCountersAndPingAndStateReportsOfEachNodeReachTheManager()
        {
            var directory = Path.Combine(Path.GetTempPath(), "vrmagent-vs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            var credential = Guid.NewGuid();
            // {0} is used twice: as the credential's id and in the endpoint's Credential link,
            // which ties the endpoint to that credential. The endpoint's own id is random.
            File.WriteAllText(Path.Combine(directory, "data.xml"), string.Format(
                "<repository><model name='ManagementModel'><set name='ConnectionCredentials' type='WellaNor.ManagementModel.ConnectionCredential'>" +
                "<entry><CredentialID type='Guid'>{0}</CredentialID><UserName>administrator@vsphere.local</UserName><Password>secret</Password></entry></set>" +
                "<set name='ManagementEndpoints' type='WellaNor.ManagementModel.ManagementEndpoint'><entry><ManagementEndpointID type='Guid'>{1}</ManagementEndpointID>" +
                "<ManagementEndpointName>vc1</ManagementEndpointName><ManagementUri>{2}</ManagementUri><InterfaceType>vSphere</InterfaceType>" +
                "<TrustAllCertificate type='Boolean'>true</TrustAllCertificate><link name='Credential' to=\"ConnectionCredentials(guid'{0}')\" many='false' /></entry></set></model></repository>",
                credential, Guid.NewGuid(), Url));
            // Each kind of manager report goes into its own BlockingCollection. The test takes
            // from these with a timeout rather than polling.
            var responses = new BlockingCollection<string>();
            var pings = new BlockingCollection<string>();
            var updates = new BlockingCollection<string>();
            // Declared outside the try so that finally can unload the domain. It stays null if
            // CreateDomain never ran or failed.
            AppDomain domain = null;
            // The using blocks dispose the manager and then the repository, after finally has
            // unloaded the domain and deleted the directory.
            using (var repository = new RepositoryStandIn())
            using (var manager = new ManagerServiceStandIn("vc1-agent"))
            {
                // The repository is started and loaded before the agent's domain exists, since the
                // configuration points the agent at it by address.
                repository.Start();
                DataFile.Load(repository, Path.Combine(directory, "data.xml"));
                manager.ResponseReported += (sender, text) => responses.Add(text);
                manager.PingReported += (sender, text) => pings.Add(text);
                manager.HostUpdateReported += (sender, text) => updates.Add(text);
                manager.Start(0);
                var log = Path.Combine(directory, "VRMAgent.log");
                var config = Path.Combine(directory, "VRMAgent.exe.config");
                File.WriteAllText(config,
                    "<configuration><configSections>" +
                    "<section name='serviceConfiguration' type='WellaNor.Vrm.Agent.Common.Configuration.ServiceConfigurationSection, WellaNor.Vrm.Agent.Common' />" +
                    "<section name='loggingConfiguration' type='Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.LoggingSettings, Microsoft.Practices.EnterpriseLibrary.Logging' />" +
                    "<section name='WellaNor.Vrm.Agent.vSphere' type='WellaNor.Vrm.Configuration.VSphereSection, WellaNor.Vrm.Agent.vSphere' /></configSections>" +
                    "<appSettings><add key='InstanceName' value='VSphereHostTests' /><add key='TrackingSourceId' value='1' /><add key='repositoryAddress' value='" + new Uri(repository.BaseAddress, "repository/") + "' /></appSettings>" +
                    "<serviceConfiguration agentName='vc1-agent' vrmUrl='" + manager.Address + "' executeWorkitemRetrieval='true' workitemTimerInterval='00:00:01' " +
                    "workitemRetrievalCount='1' workitemThreadCount='1' executePing='true' pingTimerInterval='00:00:02' executeState='true' stateTimerInterval='00:00:02' " +
                    "WorkItemCacheFile='" + Path.Combine(directory, "WorkItemCache.dat") + "' />" +
                    "<WellaNor.Vrm.Agent.vSphere managementEndpointName='vc1' />" +
                    "<loggingConfiguration defaultCategory='Info' tracingEnabled='true'><listeners><add name='AgentLog' " +
                    "type='WellaNor.Common.Tracking.CompressedRollingFlatFileTraceListener, WellaNor.Core.Common' listenerDataType='WellaNor.Common.Tracking.CompressedRollingFlatFileTraceListenerData, WellaNor.Core.Common' " +
                    "fileName='" + log + "' formatter='Line' rollSizeKB='10240' timeStampPattern='yyyy-MM-dd' rollsToKeep='1' /></listeners>" +
                    "<formatters><add name='Line' type='Microsoft.Practices.EnterpriseLibrary.Logging.Formatters.TextFormatter, Microsoft.Practices.EnterpriseLibrary.Logging' template='{message}' /></formatters>" +
                    "<categorySources><add name='Info' switchValue='All'><listeners><add name='AgentLog' /></listeners></add></categorySources></loggingConfiguration></configuration>");
                try
                {
                    // The new domain loads assemblies from the same base directory, but reads the
                    // configuration file written above instead of the test's own.
                    domain = AppDomain.CreateDomain("vSphere host", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
                    // VSphereHost derives from MarshalByRefObject, so this returns a proxy, and
                    // Start, Unregister and Stop run inside the new domain.
                    var host = (VSphereHost)domain.CreateInstanceAndUnwrap(typeof(VSphereHost).Assembly.FullName, typeof(VSphereHost).FullName);
                    host.Start();

                    var file = Path.Combine(directory, "performance.xml");
                    // The identity is the path of Cluster1 under DC1, so the response covers the
                    // cluster's machines.
                    File.WriteAllText(file, "<workItem id='" + Guid.NewGuid() + "'><task type='performance'><parameter name='VirtualMachine.ManagementEndpoint.Name'>vc1</parameter>" +
                                            "<parameter name='VirtualMachine.ManagementEndpoint.Identity'>Datacenters/DC1/host/Cluster1</parameter></task></workItem>");
                    manager.SubmitFile(file);
                    string response;
                    // Each wait is limited to 60 seconds, so an agent that sends nothing fails the
                    // test instead of hanging it.
                    Assert.True(responses.TryTake(out response, TimeSpan.FromSeconds(60)), "no response to performance");
                    var result = XElement.Parse(response).Element("task").Element("result");
                    Assert.True((bool)result.Attribute("succeeded"), (string)result.Element("message"));
                    var web01 = XElement.Parse((string)result.Element("message")).Elements("obj").Single(o => (string)o.Attribute("type") == "VMPerformance" && Attr(o, "Name") == "web01");
                    // The sample stored for web01 is 4250, and the test expects 42.5, one
                    // hundredth of it.
                    Assert.Equal("42.5", Attr(web01, "cpu.usage.average"));

                    string ping;
                    Assert.True(pings.TryTake(out ping, TimeSpan.FromSeconds(60)), "no ping");
                    // The ping lists the cluster and the standalone host as nodes, not esx1 inside
                    // the cluster. Sorting makes the check independent of order.
                    Assert.Equal(new[] { "Cluster1", "esx9" }, XElement.Parse(ping).Descendants("Node").Select(n => (string)n.Attribute("name")).OrderBy(n => n));

                    // A host update per node lists its machines; once web02 is gone from the vCenter,
                    // the manager's view of Cluster1 still has it and the next update marks it not found.
                    var reports = new[] { Update(updates), Update(updates) }.ToDictionary(r => (string)r.Attribute("host"));
                    // ToDictionary above throws if the first two updates are for the same node.
                    // Machines are compared as sorted name:state:host strings.
                    Assert.Equal(new[] { "web01:poweredOff:Cluster1", "web02:poweredOff:Cluster1" }, Machines(reports["Cluster1"]));
                    Assert.Equal(new[] { "db01:poweredOff:esx9" }, Machines(reports["esx9"]));
                    // Removes web02 from the vCenter inventory inside the host's domain.
                    host.Unregister("web02");
                    XElement missing = null;
                    // Updates are read until one marks a machine as not found. Each Update call
                    // waits up to 60 seconds, so the loop ends with a failed assertion if updates
                    // stop.
                    while (missing == null)
                    {
                        missing = Update(updates).Descendants("virtualMachine").FirstOrDefault(m => (string)m.Attribute("vmNotFound") == "true");
                    }
                    Assert.Equal("web02", (string)missing.Attribute("VirtualMachine.Admin.Name"));
                    // Stop runs only when every check has passed; on failure only the domain
                    // unload in finally follows.
                    host.Stop();
                }
                finally
                {
                    if (domain != null)
                    {
                        AppDomain.Unload(domain);
                    }
                    Directory.Delete(directory, true);
                }
            }
        }

        private static string Attr(XElement obj, string name)
        {
            // SingleOrDefault gives null when the attribute is absent and throws if it appears
            // more than once.
            return obj.Elements("attr").Where(a => (string)a.Attribute("name") == name).Select(a => (string)a.Attribute("value")).SingleOrDefault();
        }

        private static XElement Update(BlockingCollection<string> updates)
        {
            string update;
            Assert.True(updates.TryTake(out update, TimeSpan.FromSeconds(60)), "no host update");
            return XElement.Parse(update);
        }

        /// <summary>
        /// Formats each machine as name:powerState:host and sorts the strings, so reports compare
        /// regardless of order.
        /// </summary>
        private static string[] Machines(XElement report)
        {
            return report.Descendants("virtualMachine").Select(m => (string)m.Attribute("VirtualMachine.Admin.Name") + ":" + (string)m.Attribute("powerState") + ":" + (string)m.Attribute("setPhysicalHost"))
                .OrderBy(m => m).ToArray();
        }

        /// <summary>
        /// Builds the vCenter in the host's domain and starts the host service there.
        /// </summary>
        public sealed class VSphereHost : MarshalByRefObject
        {
            /// <summary>
            /// Initialized when the VSphereHost is constructed, so the service object is created
            /// inside the new domain.
            /// </summary>
            private readonly VRMAgentService service = new VRMAgentService(new string[0]);
            private VimInventory inventory;

            public void Start()
            {
                // Registers the inventory at Url with the same user and password stored in the
                // repository credential.
                inventory = VimInventory.Register(Url, "administrator@vsphere.local", "secret");
                var datacenter = inventory.AddDatacenter("DC1");
                // The L suffix keeps these shifts in long: 64L << 30 is 64 × 2^30, which would
                // overflow an int. Cluster1 holds esx1, while esx9 sits directly under DC1.
                var esx1 = inventory.AddHost(inventory.AddCluster(datacenter, "Cluster1", false, true), "esx1", 2, 64L << 30);
                var esx9 = inventory.AddHost(datacenter, "esx9", 2, 16L << 30);
                // The datastore and network are attached to both hosts, so machines on either host
                // can use them.
                var datastore = inventory.AddDatastore(datacenter, "ds1", "VMFS", 500L << 30, 100L << 30, esx1, esx9);
                var network = inventory.AddNetwork(datacenter, "VM Network", esx1, esx9);
                var web01 = inventory.AddVirtualMachine(esx1, "VRM", "web01", 1, 1024, datastore, 10 << 20, false, "otherGuest", network);
                // web02 needs no variable because the test later unregisters it by name.
                inventory.AddVirtualMachine(esx1, "VRM", "web02", 1, 1024, datastore, 10 << 20, false, "otherGuest", network);
                inventory.AddVirtualMachine(esx9, "VRM", "db01", 1, 1024, datastore, 10 << 20, false, "otherGuest", network);
                // A single cpu.usage.average sample for web01, dated an hour ago, is the value the
                // performance check expects back.
                inventory.AddPerformanceSample(web01, "cpu.usage.average", 86400, DateTime.UtcNow.AddHours(-1), 4250);
                // The service starts only after the inventory is complete, so its first ping and
                // host updates already see all three machines.
                service.StartAgent(new string[0]);
            }

            public void Unregister(string machine)
            {
                // FindByName looks the machine up by its type and name before the inventory
                // unregisters it.
                inventory.UnregisterVirtualMachine(inventory.FindByName("VirtualMachine", machine));
            }

            public void Stop()
            {
                service.StopAgent();
            }
        }
    }
}
