/*
 * Runs the Xen agent the way its host does, against an in-memory pool registered under a random
 * address for each test. The constructor builds one host, a pool, local storage, tools ISO
 * storage, a network and a template with a 20 GiB disk, and logs in a XenAPI session used to
 * inspect results. Run builds the workItem XML, deserializes it, has VRMAgentFactory load the
 * agent by type name, and serializes the response back, returning its result element. Provision
 * and MachineAction wrap Run and assert success, and each test then checks the pool's state
 * through the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Serializers;
using WellaNor.Vrm.Agent.Common.Utils;
using XenAPI;
using Xunit;

namespace WellaNor.Vrm.Agent.Xen.Tests
{
    /// <summary>
    /// Work items go the agent host's way: message XML, the agent loaded by VRMAgentFactory, its
    /// response XML; the Xen agent acts on an in-memory pool.
    /// </summary>
    public class XenAgentTests
    {
        private const long GiB = 1024L * 1024 * 1024;

        /// <summary>
        /// xUnit makes a new instance for every test, so each test registers its own in-memory
        /// server under its own address.
        /// </summary>
        private readonly string _address = "xen-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly Session _session;
        private readonly XenRef<SR> _localStorage;
        private readonly XenRef<XenAPI.Network> _network;
        private readonly XenRef<VM> _template;

        public XenAgentTests()
        {
            Logs.Initialize(1);
            var server = InMemoryServer.Register(_address, "root", "xen-pass");
            var host = server.AddHost("xen01", _address, 8, 32 * GiB, 24 * GiB);
            server.AddPool("pool1", host);
            // 200 GiB of local storage. The free-capacity check in the create test starts from
            // this size, less the template's 20 GiB disk.
            _localStorage = server.AddStorageRepository("Local storage", "Local storage on xen01", "lvm", 200 * GiB, false, host);
            var tools = server.AddStorageRepository("XenServer Tools", "XenServer Tools ISOs", "iso", GiB, true, host);
            _network = server.AddNetwork("Pool-wide network associated with eth0", host, "eth0");

            _session = new Session(_address, 443);
            _session.login_with_password("root", "xen-pass");
            // The tools ISO that InstallTools is expected to mount.
            VDI.create(_session, new VDI { name_label = "xs-tools.iso", SR = tools, virtual_size = 50 * 1024 * 1024, read_only = true, type = vdi_type.user });
            _template = VM.create(_session, new VM { name_label = "w2k8-template", is_a_template = true, VCPUs_at_startup = 1, memory_dynamic_max = GiB });
            var templateDisk = VDI.create(_session, new VDI { name_label = "w2k8-disk", SR = _localStorage, virtual_size = 20 * GiB, type = vdi_type.system });
            VBD.create(_session, new VBD { VM = _template, VDI = templateDisk, type = vbd_type.Disk, mode = vbd_mode.RW, userdevice = "0", bootable = true });
        }

        /// <summary>
        /// Runs a work item of the task with the given name/value pairs and the endpoint; returns
        /// the response's result element.
        /// </summary>
        private XElement Run(string task, params string[] properties)
        {
            // A name given twice keeps its first value, so the given pairs override the endpoint.
            var parameters = new List<string>(properties) { "VirtualMachine.ManagementEndpoint.Name", "xen", "VirtualMachine.ManagementEndpoint.Endpoint0", _address };
            // Parameters are laid out as name, value, name, value, and Count / 2 pairs are read,
            // so a trailing name without a value is dropped.
            var message = new XElement("workItem", new XAttribute("id", Guid.NewGuid()),
                new XElement("task", new XAttribute("type", task),
                    Enumerable.Range(0, parameters.Count / 2).Select(i =>
                        new XElement("parameter", new XAttribute("name", parameters[2 * i]), parameters[2 * i + 1]))));

            WorkItem workItem = null;
            // The message goes through the same serializer and factory as in the host, so parsing
            // and agent loading are exercised too.
            WorkItemMessageSerializer.Deserialize(ref workItem, message.ToString());
            var agent = VRMAgentFactory<IVRMProxyAgent>.GetAgent(typeof(XenAgentService).AssemblyQualifiedName);
            var response = agent.ProcessWorkitem(workItem);
            // Only the task's result element is returned; its succeeded attribute and its message
            // carry the outcome.
            return XElement.Parse(WorkItemResponseSerializer.Serialize(response)).Element("task").Element("result");
        }

        private static bool Succeeded(XElement result)
        {
            return (bool)result.Attribute("succeeded");
        }

        private static string Parameter(XElement result, string name)
        {
            // Returns null when the result has no such parameter, and throws if the parameter
            // appears twice.
            return result.Elements("parameter").Where(p => (string)p.Attribute("name") == name).Select(p => p.Value).SingleOrDefault();
        }

        private string Provision(string name)
        {
            // Creates a 2-CPU, 1024 MB machine with a 10 GiB disk on Local storage and returns the
            // UUID the agent reports.
            var result = Run("CreateVM", "VirtualMachine.Admin.Name", name, "VirtualMachine.CPU.Count", "2",
                             "VirtualMachine.Memory.Size", "1024", "VirtualMachine.Disk0.Size", "10",
                             "VirtualMachine.Storage.Name", "Local storage", "VirtualMachine.Network0.Name", "Network 0");
            Assert.True(Succeeded(result), result.Element("message").Value);
            return Parameter(result, "VirtualMachine.Admin.UUID");
        }

        private VM Machine(string uuid)
        {
            return VM.get_record(_session, VM.get_by_uuid(_session, uuid));
        }

        private string[] MachineAction(string task, string uuid, params string[] properties)
        {
            // Name and UUID come first, so a name repeated in properties cannot override them.
            var result = Run(task, new[] { "VirtualMachine.Admin.Name", "web01", "VirtualMachine.Admin.UUID", uuid }.Concat(properties).ToArray());
            Assert.True(Succeeded(result), result.Element("message").Value);
            return properties;
        }

        [Fact]
        public void CreateVMBuildsTheMachineWithItsDiskCdDriveAndNetworkCard()
        {
            var result = Run("CreateVM", "VirtualMachine.Admin.Name", "web01", "VirtualMachine.CPU.Count", "2",
                             "VirtualMachine.Memory.Size", "1024", "VirtualMachine.Disk0.Size", "10",
                             "VirtualMachine.Storage.Name", "Local storage", "VirtualMachine.Network0.Name", "Network 0");

            Assert.True(Succeeded(result), result.Element("message").Value);
            var vm = Machine(Parameter(result, "VirtualMachine.Admin.UUID"));
            Assert.Equal("web01", vm.name_label);
            Assert.False(vm.is_a_template);
            Assert.Equal(vm_power_state.Halted, vm.power_state);
            Assert.Equal(2, vm.VCPUs_at_startup);
            // Memory.Size 1024 is read in MB and becomes a static maximum of exactly 1 GiB.
            Assert.Equal(GiB, vm.memory_static_max);

            var drives = vm.VBDs.Select(v => VBD.get_record(_session, v)).ToList();
            var disk = VDI.get_record(_session, drives.Single(d => d.type == vbd_type.Disk).VDI);
            Assert.Equal(10 * GiB, disk.virtual_size);
            Assert.Equal(_localStorage, disk.SR);
            Assert.Equal(disk.uuid, Parameter(result, "VirtualMachine.Disk0.UUID"));
            // The CD drive is created but left empty.
            Assert.True(drives.Single(d => d.type == vbd_type.CD).empty);

            // "Network 0" is found through the pool network's eth0 interface.
            var vif = VIF.get_record(_session, vm.VIFs.Single());
            Assert.Equal(_network, vif.network);
            Assert.Equal(vif.MAC, Parameter(result, "VirtualMachine.Network0.MacAddress"));
            // Free capacity in MB: 200 GiB less the 20 GiB template disk and the new 10 GiB disk
            // leaves 170 GiB, which is 174080 MB.
            Assert.Equal(((200 - 20 - 10) * GiB / (1024 * 1024)).ToString(), Parameter(result, "VirtualMachine.Storage.FreeCapacityMB"));
        }

        [Fact]
        public void CreateVMRefusesMoreThanFourDisksBeforeTouchingThePool()
        {
            // Five disk sizes, Disk0 to Disk4, one more than the agent allows.
            var disks = Enumerable.Range(0, 5).SelectMany(i => new[] { "VirtualMachine.Disk" + i + ".Size", "1" }).ToArray();
            var result = Run("CreateVM", new[] { "VirtualMachine.Admin.Name", "big01", "VirtualMachine.Storage.Name", "Local storage" }.Concat(disks).ToArray());

            Assert.False(Succeeded(result));
            Assert.Equal("Create supports a maximum of four disks.", result.Element("message").Value);
            // No machine named big01 exists, so the limit was checked before anything was created.
            Assert.DoesNotContain(VM.get_all_records(_session).Values, v => v.name_label == "big01");
        }

        [Fact]
        public void PowerJobsMoveTheMachineThroughItsStates()
        {
            var uuid = Provision("web01");
            // Each job is started from a state it can act on. The last PowerOff runs on a machine
            // that is already halted and must still succeed.
            var steps = new[]
            {
                Tuple.Create("PowerOn", vm_power_state.Running),
                Tuple.Create("Reboot", vm_power_state.Running),
                Tuple.Create("Suspend", vm_power_state.Suspended),
                Tuple.Create("PowerOn", vm_power_state.Running),
                Tuple.Create("Reset", vm_power_state.Running),
                Tuple.Create("Shutdown", vm_power_state.Halted),
                Tuple.Create("PowerOn", vm_power_state.Running),
                Tuple.Create("PowerOff", vm_power_state.Halted),
                Tuple.Create("PowerOff", vm_power_state.Halted),
            };

            foreach (var step in steps)
            {
                // Each job returns once the machine is there, well before the 30 s shutdown timeout.
                var watch = System.Diagnostics.Stopwatch.StartNew();
                MachineAction(step.Item1, uuid);
                Assert.Equal(step.Item2, Machine(uuid).power_state);
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), step.Item1 + " took " + watch.Elapsed);
            }
        }

        [Fact]
        public void DestroyRemovesTheMachineAndItsDisksAndCountsAMissingMachineAsDone()
        {
            // Utilisation before provisioning, to show that Destroy frees the new machine's disk.
            var usedBefore = SR.get_record(_session, _localStorage).physical_utilisation;
            var uuid = Provision("web01");
            MachineAction("PowerOn", uuid);

            MachineAction("Destroy", uuid);

            // After Destroy, looking up the UUID fails with UUID_INVALID.
            var failure = Assert.Throws<Failure>(() => VM.get_by_uuid(_session, uuid));
            Assert.Equal("UUID_INVALID", failure.Message);
            Assert.Equal(usedBefore, SR.get_record(_session, _localStorage).physical_utilisation);
            // A second Destroy of the missing machine must still succeed.
            MachineAction("Destroy", uuid);
        }

        [Fact]
        public void InstallToolsMountsTheToolsImageAndEjectCDTakesItOut()
        {
            var uuid = Provision("web01");
            // Re-reads the machine on each call, so it sees the drive's current disk.
            Func<VBD> cdDrive = () => Machine(uuid).VBDs.Select(v => VBD.get_record(_session, v)).Single(d => d.type == vbd_type.CD);

            MachineAction("InstallTools", uuid);
            Assert.Equal("xs-tools.iso", VDI.get_record(_session, cdDrive().VDI).name_label);

            MachineAction("EjectCD", uuid);
            Assert.True(cdDrive().empty);
        }

        [Fact]
        public void UpdateDescriptionWritesTheWorkItemDescription()
        {
            var uuid = Provision("web01");

            MachineAction("UpdateDescription", uuid, "VirtualMachine.Admin.Description", "billing front end");

            Assert.Equal("billing front end", Machine(uuid).name_description);
        }

        [Fact]
        public void InventoryListsHostPoolStorageNetworksMachinesAndTemplates()
        {
            var uuid = Provision("web01");

            var result = Run("inventory");

            Assert.True(Succeeded(result), result.Element("message").Value);
            var collection = DataCollection.Deserialize(result.Element("message").Value);
            // ManagementEnpointName, spelled as in the collection type, comes from the endpoint
            // name that Run adds.
            Assert.Equal("xen", collection.ManagementEnpointName);
            var objects = collection.Children;
            var host = objects.Single(o => o.Type == CollectedObjectType.Host);
            Assert.Equal("xen01", host[HostPropertyNames.Name]);
            // The host lists only the local storage's uuid as its storage identity, not the tools
            // ISO storage.
            Assert.Equal(SR.get_record(_session, _localStorage).uuid, host["StoragePoolIdentities"]);
            var pool = objects.Single(o => o.Type == CollectedObjectType.Cluster);
            // The pool's CPU count of 8 matches the figure given when the host was added.
            Assert.Equal("8", pool[HostPropertyNames.CpuCount]);
            Assert.Equal(XenAPI.Network.get_record(_session, _network).uuid, pool["NetworkIdentities"]);
            Assert.Equal(new[] { "Local storage", "XenServer Tools" }, objects.Where(o => o.Type == CollectedObjectType.Storage).Select(o => o[PropertyNames.Name]).OrderBy(n => n));
            Assert.Single(objects, o => o.Type == CollectedObjectType.Network);

            var machine = collection.ObjectByKey(uuid);
            Assert.Equal("web01", machine[VMPropertyNames.VMName]);
            // A machine's Hostname property holds the pool's name, not the host's.
            Assert.Equal("pool1", machine[VMPropertyNames.Hostname]);
            // The disk's capacity is reported as 10, the size it was created with.
            Assert.Equal("10", machine.Children.Single(c => c.Type == CollectedObjectType.VirtualMachineDisk)[PropertyNames.Capacity]);
            var template = objects.Single(o => o[VMPropertyNames.VMName] == "w2k8-template");
            // The template is listed among the objects as well, with IsTemplate "True".
            Assert.Equal("True", template[PropertyNames.IsTemplate]);
        }

        [Fact]
        public void StateReportsThePowerStateOfEachMachine()
        {
            var running = Provision("web01");
            var halted = Provision("web02");
            MachineAction("PowerOn", running);

            var result = Run("state");

            var collection = DataCollection.Deserialize(result.Element("message").Value);
            // States are reported as the power-state names.
            Assert.Equal("Running", collection.ObjectByKey(running)[VMPropertyNames.State]);
            Assert.Equal("Halted", collection.ObjectByKey(halted)[VMPropertyNames.State]);
        }

        [Fact]
        public void TestConnectionAnswersOnlyForAReachableEndpoint()
        {
            Assert.True(Succeeded(Run("TestConnection")));

            // This endpoint comes before the one Run appends, so it takes precedence and the
            // connection fails.
            var result = Run("TestConnection", "VirtualMachine.ManagementEndpoint.Endpoint0", "nowhere-" + _address);
            Assert.False(Succeeded(result));
            Assert.Equal("Failed to connect to any address of the management endpoint.", result.Element("message").Value);
        }
    }
}
