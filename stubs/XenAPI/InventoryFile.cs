// Stand-in for a XenServer pool: fills the in-memory server of InMemoryServer.cs from an inventory
// file that the user writes, named by the "XenAPI.Inventory" app setting of the agent's process.
// Nothing is built in: without the setting every address is unreachable.
//
// <server address="xen01.lab" username="root" password="..." pool="pool1">   (without pool=: a standalone server)
//   <host name="xen01" address="xen01.lab" cpus="8" memoryMB="32768" freeMemoryMB="24576" />
//   <storage name="Local storage" description="..." type="lvm" sizeGB="200" shared="false" host="xen01">
//     <disk name="xs-tools.iso" sizeMB="50" readOnly="true" />      (a disk of its own, e.g. an ISO)
//   </storage>
//   <network name="Network 0" host="xen01" device="eth0" />
//   <template name="w2k8" cpus="1" memoryMB="1024">                  (or <machine ... power="Running">)
//                                 (a machine's metrics: vcpuUtilisation="0.25 0.75" per VCPU, memoryActualMB="768")
//     <disk name="w2k8-disk" storage="Local storage" sizeGB="20" />
//     <nic network="Network 0" />
//   </template>
// </server>
// A file may hold several <server> elements under one root element.
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace XenAPI
{
    public partial class InMemoryServer
    {
        public const string InventorySetting = "XenAPI.Inventory";

        private static bool _fileLoaded;

        /// <summary>
        /// Loads the file of the setting, once, before the first server is looked up.
        /// </summary>
        private static void LoadInventoryFile()
        {
            lock (Servers)
            {
                if (_fileLoaded)
                {
                    return;
                }
                _fileLoaded = true;
                var file = ConfigurationManager.AppSettings[InventorySetting];
                if (!string.IsNullOrEmpty(file))
                {
                    Load(file);
                }
            }
        }

        /// <summary>
        /// Registers every server the inventory file describes.
        /// </summary>
        public static void Load(string file)
        {
            var document = XDocument.Load(file);
            var servers = document.Root.Name == "server" ? new[] { document.Root } : document.Root.Elements("server").ToArray();
            foreach (var element in servers)
            {
                LoadServer(element);
            }
        }

        private static void LoadServer(XElement element)
        {
            var address = Text(element, "address");
            var server = Register(address, Text(element, "username"), Text(element, "password"));
            var hosts = element.Elements("host").ToDictionary(h => Text(h, "name"), h => server.AddHost(Text(h, "name"), Text(h, "address"),
                (int)Number(h, "cpus"), Number(h, "memoryMB") << 20, Number(h, "freeMemoryMB") << 20));
            // A standalone server (no pool= given) is the master of a pool of its own, with no name.
            server.AddPool((string)element.Attribute("pool") ?? string.Empty, hosts.Values.First());

            var session = new Session(address, 443);
            session.login_with_password(Text(element, "username"), Text(element, "password"));
            var storage = element.Elements("storage").ToDictionary(s => Text(s, "name"), s =>
            {
                var sr = server.AddStorageRepository(Text(s, "name"), (string)s.Attribute("description") ?? Text(s, "name"), Text(s, "type"),
                    Size(s), (bool?)s.Attribute("shared") ?? false, hosts[Text(s, "host")]);
                foreach (var disk in s.Elements("disk"))
                {
                    VDI.create(session, new VDI { name_label = Text(disk, "name"), SR = sr, virtual_size = Size(disk), read_only = (bool?)disk.Attribute("readOnly") ?? false, type = vdi_type.user });
                }
                return sr;
            });
            var networks = element.Elements("network").ToDictionary(n => Text(n, "name"), n => server.AddNetwork(Text(n, "name"), hosts[Text(n, "host")], Text(n, "device")));

            foreach (var machine in element.Elements().Where(e => e.Name == "template" || e.Name == "machine"))
            {
                var memory = Number(machine, "memoryMB") << 20;
                var vm = VM.create(session, new VM
                {
                    name_label = Text(machine, "name"), name_description = (string)machine.Attribute("description") ?? string.Empty,
                    is_a_template = machine.Name == "template", VCPUs_at_startup = Number(machine, "cpus"), VCPUs_max = Number(machine, "cpus"),
                    memory_static_max = memory, memory_dynamic_max = memory, memory_dynamic_min = memory
                });
                var device = 0;
                foreach (var disk in machine.Elements("disk"))
                {
                    var vdi = VDI.create(session, new VDI { name_label = Text(disk, "name"), SR = storage[Text(disk, "storage")], virtual_size = Size(disk), type = vdi_type.system });
                    VBD.create(session, new VBD { VM = vm, VDI = vdi, type = vbd_type.Disk, mode = vbd_mode.RW, userdevice = (device++).ToString(CultureInfo.InvariantCulture), bootable = device == 1 });
                }
                device = 0;
                foreach (var nic in machine.Elements("nic"))
                {
                    VIF.create(session, new VIF { VM = vm, network = networks[Text(nic, "network")], device = (device++).ToString(CultureInfo.InvariantCulture), MTU = 1500 });
                }
                if ((string)machine.Attribute("power") == "Running")
                {
                    VM.start(session, vm, false, false);
                }
                var metrics = server.Stored<VM_metrics>(server.Stored<VM>(vm).metrics);
                var utilisation = ((string)machine.Attribute("vcpuUtilisation") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < utilisation.Length; i++)
                {
                    metrics.VCPUs_utilisation[i] = double.Parse(utilisation[i], CultureInfo.InvariantCulture);
                }
                metrics.memory_actual = machine.Attribute("memoryActualMB") != null ? Number(machine, "memoryActualMB") << 20 : 0;
                metrics.last_updated = DateTime.UtcNow;
            }
        }

        private static string Text(XElement element, string name)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                throw new FormatException(string.Format("<{0}> of the inventory has no {1}.", element.Name, name));
            }
            return attribute.Value;
        }

        private static long Number(XElement element, string name)
        {
            return long.Parse(Text(element, name), CultureInfo.InvariantCulture);
        }

        private static long Size(XElement element)
        {
            return element.Attribute("sizeGB") != null ? Number(element, "sizeGB") << 30 : Number(element, "sizeMB") << 20;
        }
    }
}
