/*
 * Tests the agent common library. The cases are parsing work item XML and writing responses, the
 * property bag with its defaults and unscrambling, and ping and state report serialization. Also
 * covered are the file-backed work item cache, guest disks and NICs with their disk scripts, the
 * agent factory, and reading a configuration section from a file. xUnit makes a new instance per
 * test, so the constructor sets up logging before every test. Temporary files get GUID names and
 * are deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.Repository;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Serializers;
using WellaNor.Vrm.Agent.Common.Utils;
using Xunit;

namespace WellaNor.Vrm.Agent.Common.Tests
{
    public class AgentCommonTests
    {
        public AgentCommonTests()
        {
            // As the agent host does at startup; only the local log is written.
            Logs.Initialize(1);
        }

        /// <summary>
        /// Each call gets a fresh WorkItemID, so cache entries and factory results can be told
        /// apart.
        /// </summary>
        private static WorkItem NewWorkItem(Dictionary<string, string> properties)
        {
            return new WorkItem { WorkItemID = Guid.NewGuid(), TaskType = "CloneVM", Properties = properties };
        }

        [Fact]
        public void WorkItemMessageIsReadAndItsResponseWritten()
        {
            var id = Guid.NewGuid();
            // The workItem id attribute and task type become WorkItemID and TaskType. Each
            // parameter's name attribute becomes a property key.
            var message = "<?xml version=\"1.0\"?><workItem id=\"" + id + "\"><task type=\"PowerOn\">" +
                          "<parameter name=\"VirtualMachine.Admin.Name\">vm1</parameter>" +
                          "<parameter name=\"Infrastructure.ResourcePool.Name\">Pool</parameter></task></workItem>";
            WorkItem workItem = null;
            // Deserialize fills the work item through ref, starting from null.
            WorkItemMessageSerializer.Deserialize(ref workItem, message);

            Assert.Equal(id, workItem.WorkItemID);
            Assert.Equal("PowerOn", workItem.TaskType);
            Assert.Equal("vm1", workItem.Properties["VirtualMachine.Admin.Name"]);
            Assert.Equal("Pool", workItem.Properties["Infrastructure.ResourcePool.Name"]);

            // The serialized response is checked for the id and task type although neither is set
            // here. BuildWorkitemResponse is therefore expected to copy both from the work item.
            var response = CommonUtilities.BuildWorkitemResponse(workItem);
            response.Succeeded = true;
            response.Message = "done";
            response.Properties["VirtualMachine.Admin.UUID"] = "u1";
            var xml = XElement.Parse(WorkItemResponseSerializer.Serialize(response));

            Assert.Equal(id.ToString(), (string)xml.Attribute("id"));
            var result = xml.Element("task").Element("result");
            Assert.Equal("PowerOn", (string)xml.Element("task").Attribute("type"));
            // The bool is written as "True", the text bool.ToString gives.
            Assert.Equal("True", (string)result.Attribute("succeeded"));
            Assert.Equal("done", (string)result.Element("message"));
            Assert.Equal("u1", (string)result.Elements("parameter").Single(p => (string)p.Attribute("name") == "VirtualMachine.Admin.UUID"));
        }

        [Fact]
        public void PropertyBagGivesDefaultsUnscramblesAndNamesMissingRequiredProperty()
        {
            // The first key has surrounding spaces, and the second dictionary holds a lowercase
            // duplicate with another value. The test expects trimmed, case-insensitive lookup in
            // which the work item's value wins over the second dictionary.
            var bag = new PropertyBagHelper(NewWorkItem(new Dictionary<string, string>
            {
                { " VirtualMachine.Admin.Name ", "vm1" },
                { "VirtualMachine.Admin.Password", ScramblerHelpersClient.Scramble("s3cret") },
                { "VirtualMachine.Admin.Password.IsEncrypted", "true" },
                { "EvteTo.VirtualCenter.OperatingSystem", "windows7_64Guest" },
                { "VirtualMachine.CDROM.Attach", "yes" },
            }), new Dictionary<string, string> { { "virtualmachine.admin.name", "fromArgs" } });

            Assert.Equal("vm1", bag.GetPropertyValue("VIRTUALMACHINE.ADMIN.NAME"));
            // The password is stored scrambled, with IsEncrypted set to true. It is expected back
            // in plain text under its own name and under Sysprep.GuiUnattended.AdminPassword,
            // which is not in the bag.
            Assert.Equal("s3cret", bag.GetPropertyValue("VirtualMachine.Admin.Password"));
            Assert.Equal("s3cret", bag.GetPropertyValue("Sysprep.GuiUnattended.AdminPassword"));
            // Names found in neither dictionary are expected to give built-in defaults, such as
            // Resources for the resource pool and VirtualE1000 for the network type here.
            Assert.Equal("Resources", bag.GetPropertyValue("Infrastructure.ResourcePool.Name"));
            Assert.Equal("VirtualE1000", bag.GetPropertyValue("EvteTo.Network.Type"));
            // "yes" reads as true, so the bool reader accepts more than the words true and false.
            Assert.True(bag.GetPropertyValueBool("VirtualMachine.CDROM.Attach"));
            // A missing timeout gives the supplied default, 90 seconds.
            Assert.Equal(90, bag.GetPropertyTimeSpanOrDefaultSeconds("VirtualMachine.Timeout", 90).TotalSeconds);

            // A required lookup of a missing name throws KeyNotFoundException, with the name in a
            // fixed message, instead of returning null.
            var ex = Assert.Throws<KeyNotFoundException>(() => bag.GetRequiredPropertyValue("VirtualMachine.Admin.Owner"));
            Assert.Equal("Config value 'VirtualMachine.Admin.Owner' is empty or missing", ex.Message);
        }

        [Fact]
        public void PingReportCarriesEndpointNodesAndError()
        {
            // ErrorCode comes from an enum in another namespace. The test expects its member name
            // in the XML, not its number.
            var report = new PingReport
            {
                AgentName = "agent1",
                WorkitemsProcessed = 7,
                EndpointName = "vc1",
                ErrorCode = WellaNor.Common.PingReport.PingReportErrorCode.EndpointUntrustedCertificate,
                AgentTypes = new List<string> { "vSphereHypervisor" },
                Endpoint = new Endpoint { ExternalReferenceId = "ext-1", ProductName = "prod", Version = "6.0", LicenseName = "lic" }
            };
            var endpointId = Guid.NewGuid();
            report.Nodes.Add(new PhysicalNode
            {
                Name = "cluster1", Type = PhysicalNodeType.Cluster, Identity = "domain-c7", IsCluster = true,
                ExternalReferenceId = "c7", DatacenterExternalReferenceId = "dc2", ManagementEndpointId = endpointId
            });

            // Attribute names mix case (agentName next to WorkitemsProcessed), so the assertions
            // spell each name exactly as it is written.
            var xml = XElement.Parse(PingReportSerializer.Serialize(report));

            Assert.Equal("agent1", (string)xml.Attribute("agentName"));
            Assert.Equal("7", (string)xml.Attribute("WorkitemsProcessed"));
            var endpoint = xml.Element("Endpoint");
            Assert.Equal("ext-1", (string)endpoint.Attribute("externalReferenceId"));
            Assert.Equal("prod", (string)endpoint.Attribute("productName"));
            Assert.Equal("6.0", (string)endpoint.Attribute("version"));
            Assert.Equal("lic", (string)endpoint.Attribute("licenseName"));
            Assert.Equal("EndpointUntrustedCertificate", (string)xml.Element("ErrorCode"));
            // EndpointName goes into a ManagementEndpoint element, separate from the Endpoint
            // element built from the Endpoint object.
            Assert.Equal("vc1", (string)xml.Element("ManagementEndpoint").Attribute("Name"));
            var node = xml.Element("Nodes").Element("Node");
            Assert.Equal("cluster1", (string)node.Attribute("name"));
            Assert.Equal("Cluster", (string)node.Attribute("type"));
            Assert.Equal("c7", (string)node.Attribute("externalReferenceId"));
            Assert.Equal("dc2", (string)node.Attribute("datacenterExternalReferenceId"));
            Assert.Equal(endpointId.ToString(), (string)node.Attribute("managementEndpointId"));
            Assert.Equal("vSphereHypervisor", (string)xml.Element("AgentTypes").Element("AgentType").Attribute("name"));
        }

        [Fact]
        public void StateReportIsReadFromAndWrittenToStatusUpdate()
        {
            var vm1 = Guid.NewGuid();
            var vm2 = Guid.NewGuid();
            // The first machine's power state is spelled like the enum member, and only it has
            // physicalHostName. "Off" on the second is expected to map to PowerState.unknown.
            var message = "<statusUpdate><virtualMachines>" +
                          "<virtualMachine VirtualMachine.Admin.Name=\"vm1\" physicalHostName=\"h1\" powerState=\"poweredOn\" vmId=\"" + vm1 + "\"/>" +
                          "<virtualMachine VirtualMachine.Admin.Name=\"vm2\" powerState=\"Off\" vmId=\"" + vm2 + "\"/>" +
                          "</virtualMachines></statusUpdate>";

            // The host name comes from the argument, not from the message.
            var report = StateReportSerializer.Deserialize("host1", message);

            Assert.Equal("host1", report.HostOrClusterName);
            Assert.Equal(2, report.VirtualMachineStateReportList.Count);
            Assert.Equal(PowerState.poweredOn, report.VirtualMachineStateReportList[0].PowerState);
            Assert.Equal("h1", report.VirtualMachineStateReportList[0].PhysicalMachineLocation);
            Assert.Equal(PowerState.unknown, report.VirtualMachineStateReportList[1].PowerState);
            // An empty message gives null, not an empty report and not an exception.
            Assert.Null(StateReportSerializer.Deserialize("host1", ""));

            // A machine marked Missing is expected to be written with vmNotFound="true" and no
            // powerState. Memory on the first machine appears as VirtualMachine.Memory.Size.
            report.VirtualMachineStateReportList[1].Missing = true;
            report.VirtualMachineStateReportList[0].Memory = 2048;
            var xml = XElement.Parse(StateReportSerializer.Serialize(report));

            Assert.Equal("host1", (string)xml.Attribute("host"));
            var vms = xml.Element("virtualMachines").Elements("virtualMachine").ToList();
            Assert.Equal(vm1.ToString(), (string)vms[0].Attribute("vmId"));
            Assert.Equal("poweredOn", (string)vms[0].Attribute("powerState"));
            Assert.Equal("2048", (string)vms[0].Attribute("VirtualMachine.Memory.Size"));
            Assert.Null(vms[1].Attribute("powerState"));
            Assert.Equal("true", (string)vms[1].Attribute("vmNotFound"));
        }

        [Fact]
        public void WorkItemCacheSurvivesInFileAcrossInstances()
        {
            // The cache file sits in a subfolder the test never creates, so AddWorkitem is
            // expected to create it. The finally deletes the whole subfolder.
            var file = Path.Combine(Path.GetTempPath(), "agent-common-" + Guid.NewGuid(), "cache.bin");
            try
            {
                var first = NewWorkItem(new Dictionary<string, string> { { "a", "1" } });
                var second = NewWorkItem(new Dictionary<string, string> { { "b", "2" } });
                IWorkitemCache cache = new WorkitemSerializer();
                cache.AddWorkitem(first, file);
                cache.AddWorkitem(second, file);
                // RemoveWorkitem returns the removed item. The removal must reach the file, since
                // a new instance then reads only the second item.
                Assert.Equal(first.WorkItemID, cache.RemoveWorkitem(first.WorkItemID, file).WorkItemID);

                IWorkitemCache reopened = new WorkitemSerializer();
                var items = reopened.GetWorkitems(file);
                Assert.Equal(second.WorkItemID, Assert.Single(items).WorkItemID);
                Assert.Equal("2", items[0].Properties["b"]);

                // After DeleteWorkitems a fresh reader gets an empty list. A null path throws
                // ApplicationException.
                reopened.DeleteWorkitems(file);
                Assert.Empty(new WorkitemSerializer().GetWorkitems(file));
                Assert.Throws<ApplicationException>(() => cache.GetWorkitems(null));

                // The queue file uses a second pair of calls that report success as a bool and
                // hand the read item back through out.
                var queueFile = Path.Combine(Path.GetDirectoryName(file), "queue.bin");
                Assert.True(CommonUtilities.ExportPropertiesToCache(queueFile, first));
                WorkItem read;
                Assert.True(CommonUtilities.ImportPropertiesFromCache(queueFile, out read));
                Assert.Equal("1", read.Properties["a"]);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        [Fact]
        public void GuestDisksAndNicsComeFromWorkItemProperties()
        {
            // Disk0 has only a size, Disk1 asks for E: with a label, and Disk2 gives neither.
            // Network2 is absent while Network0 and Network1 are set.
            var workItem = NewWorkItem(new Dictionary<string, string>
            {
                { "VirtualMachine.Disk0.Size", "40" },
                { "VirtualMachine.Disk1.Size", "10" },
                { "VirtualMachine.Disk1.Letter", "E:" },
                { "VirtualMachine.Disk1.Label", "Data" },
                { "VirtualMachine.Disk2.Size", "5" },
                { "VirtualMachine.Network0.Name", "net0" },
                { "VirtualMachine.Network0.Address", "10.0.0.5" },
                { "VirtualMachine.Network0.DnsSearchSuffixes", "a.com, b.com" },
                { "VirtualMachine.Network1.Name", "net1" },
            });

            var disks = CommonUtilities.GenerateGuestAgentDisks(workItem);

            // Disk0 gets C and is active, Disk1 keeps E, and Disk2 takes the next free letter, D,
            // with the label "D Drive". The size "40" becomes 40 × 1024 = 40960 MB.
            Assert.Equal(new List<DiskDriveLetter> { DiskDriveLetter.C, DiskDriveLetter.E, DiskDriveLetter.D }, disks.Select(d => d.DriveLetter).ToList());
            Assert.True(disks[0].Active);
            Assert.Equal(40960u, disks[0].DiskSizeMB);
            Assert.Equal("Data", disks[1].Label);
            Assert.Equal("D Drive", disks[2].Label);

            // With Disk2's letter cleared, only disks 0 and 1 get Select Disk, Select Part 1 and
            // Assign lines before Exit.
            disks[2].DriveLetter = DiskDriveLetter.NotSet;
            string script;
            // The script path comes back through out, and the finally deletes that file.
            Assert.True(DiskUtils.CreateDiskAssignmentScript(disks, out script));
            try
            {
                Assert.Equal(new[] { "Select Disk 0", "Select Part 1", "Assign Letter=C:", "Select Disk 1", "Select Part 1", "Assign Letter=E:", "Exit" },
                    File.ReadAllLines(script));
            }
            finally
            {
                File.Delete(script);
            }

            var nics = CommonUtilities.GenerateGuestNics(workItem);
            Assert.Equal(new[] { "net0", "net1" }, nics.Select(n => n.NetworkName));
            Assert.Equal("10.0.0.5", nics[0].IpAddress);
            // The suffixes are split on the comma with the spaces trimmed. A NIC given only a name
            // gets the MacAddressType "generated".
            Assert.Equal(new[] { "a.com", "b.com" }, nics[0].DnsSearchSuffixes);
            Assert.Equal("generated", nics[1].MacAddressType);

            // Network3 with no Network2 leaves a gap in the numbering, which GenerateGuestNics
            // rejects.
            workItem.Properties["VirtualMachine.Network3.Name"] = "gap";
            Assert.Throws<IncorrectNetworkNumberException>(() => CommonUtilities.GenerateGuestNics(workItem));
        }

        [Fact]
        public void PartitionScriptGivesADiskWithoutALetterNoAssignment()
        {
            var disks = new List<GuestDisk>
            {
                new GuestDisk { ID = 1, DiskSizeMB = 1024, Percent = 100, DriveLetter = DiskDriveLetter.NotSet },
                new GuestDisk { ID = 2, DiskSizeMB = 1024, Percent = 100, DriveLetter = DiskDriveLetter.E },
            };
            string script;
            // Only the lettered disk gets an Assign line. The disk with NotSet gets none.
            Assert.True(DiskUtils.CreatePartitionScript(disks, false, string.Empty, false, false, out script));
            try
            {
                Assert.Equal(new[] { "Assign Letter=E:" }, File.ReadAllLines(script).Where(l => l.StartsWith("Assign")));
            }
            finally
            {
                File.Delete(script);
            }
        }

        [Fact]
        public void WorkItemCacheReadsAsEmptyBeforeAnythingIsWritten()
        {
            var file = Path.Combine(Path.GetTempPath(), "agent-common-" + Guid.NewGuid() + ".bin");
            try
            {
                // A path that does not exist yet reads as an empty list. The finally deletes the
                // file in case the read created it, and File.Delete does not throw when it is
                // absent.
                Assert.Empty(new WorkitemSerializer().GetWorkitems(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        public class TestAgent : IVRMAgent
        {
            public TestAgent() { AgentId = "default"; }
            /// <summary>
            /// GetAgent passes "agent-7" to this constructor, and the test reads the value back
            /// through AgentId.
            /// </summary>
            public TestAgent(string id) { AgentId = id; }
            public string AgentId { get; private set; }
            public WorkItemResponse ProcessWorkitem(WorkItem workItem) { return CommonUtilities.BuildWorkitemResponse(workItem); }
            public bool CheckConfigurationSanity() { return true; }
            public void ReceiveConfiguration(Dictionary<string, object> Configuration) { }
            public void AddResources(List<WellaNor.Common.Tasks.Resource> resources) { }
        }

        [Fact]
        public void AgentFactoryCreatesAgentByTypeNameOnce()
        {
            var name = typeof(TestAgent).AssemblyQualifiedName;
            // The first call creates TestAgent from its assembly-qualified name with one
            // constructor argument. The second call, without arguments, must return that same
            // instance, so the factory is expected to keep agents per type name.
            var agent = VRMAgentFactory<IVRMAgent>.GetAgent(name, new object[] { "agent-7" });

            Assert.IsType<TestAgent>(agent);
            Assert.Equal("agent-7", agent.AgentId);
            Assert.Same(agent, VRMAgentFactory<IVRMAgent>.GetAgent(name));
        }

        [Fact]
        public void ServiceSectionIsReadFromTheAgentConfigFile()
        {
            var file = Path.Combine(Path.GetTempPath(), "agent-common-" + Guid.NewGuid() + ".config");
            // configSections maps the serviceConfiguration element to ServiceConfigurationSection
            // by assembly-qualified name, so the file is read on its own terms.
            File.WriteAllText(file,
                "<?xml version=\"1.0\"?><configuration><configSections>" +
                "<section name=\"serviceConfiguration\" type=\"" + typeof(ServiceConfigurationSection).AssemblyQualifiedName + "\"/>" +
                "</configSections><serviceConfiguration agentName=\"agent1\" vrmUrl=\"https://localhost/vrm\" " +
                "stateTimerInterval=\"00:00:30\" executeState=\"true\" executePing=\"false\" executeWorkitemRetrieval=\"true\" " +
                "workitemTimerInterval=\"00:00:10\" pingTimerInterval=\"00:01:00\" workitemThreadCount=\"4\" " +
                "workitemRetrievalCount=\"2\" WorkItemCacheFile=\"cache.bin\" createvmTimeout=\"00:30:00\"/></configuration>");
            try
            {
                var section = CustomConfigurationSection.GetSection<ServiceConfigurationSection>("serviceConfiguration", file);

                Assert.Equal("agent1", section.AgentName);
                // Values given in the file are read back. Settings the file leaves out, such as
                // CloneVMTimeout (two hours) and ActiveQueueSize (10), are expected to take
                // defaults.
                Assert.Equal(TimeSpan.FromSeconds(30), section.StateTimerInterval);
                Assert.False(section.ExecutePing);
                Assert.Equal(TimeSpan.FromMinutes(30), section.CreateVMTimeout);
                Assert.Equal(TimeSpan.FromHours(2), section.CloneVMTimeout);
                Assert.Equal(10, section.ActiveQueueSize);
                Assert.True(section.ExecuteTaskRetrieval);
                // A section the file does not declare gives null rather than an error.
                Assert.Null(CustomConfigurationSection.GetSection<TimeoutsConfigurationSection>("timeoutsConfiguration", file));
            }
            finally
            {
                File.Delete(file);
            }

            // Once the file is deleted, the same call throws FileNotFoundException, with the path
            // appended to a fixed message.
            var missing = Assert.Throws<FileNotFoundException>(() =>
                CustomConfigurationSection.GetSection<ServiceConfigurationSection>("serviceConfiguration", file));
            Assert.Equal("Configuration file cannot be found " + file, missing.Message);
        }
    }
}
