// Stand-in for a vCenter server: fills the in-memory inventory of VimInventory.cs from an inventory
// file that the user writes, named by the "EvteTo.vSphere.Inventory" app setting of the agent's
// process. Nothing is built in: without the setting no vCenter answers.
//
// <vcenter url="https://vc1.lab/sdk" username="administrator@vsphere.local" password="...">
//   <datacenter name="DC1">
//     <cluster name="Cluster1" drs="false" ha="true">
//       <host name="esx1" cpus="2" memoryGB="64" />
//     </cluster>
//     <host name="esx9" cpus="1" memoryGB="16" />                      (a standalone host)
//     <datastore name="ds1" type="VMFS" capacityGB="500" usedGB="100" hosts="esx1" />
//     <datastore name="nfs1" type="NFS" ... nfsHost="filer1.lab" nfsPath="/vol/vol1" />   (a filer's NFS export)
//     <file datastore="ds1" path="iso/win.iso" sizeMB="600" />           (a file, e.g. an ISO image)
//     <network name="VM Network" hosts="esx1" />
//     <template name="tmpl-win" host="esx1" folder="Templates" cpus="1" memoryMB="2048"
//               datastore="ds1" diskGB="40" guestId="windows7_64Guest" networks="VM Network">
//       <snapshot id="1" name="base" />
//     </template>
//     <machine ... />                                                   (as a template)
//       <sample counter="cpu.usage.average" value="4000" interval="300" timestamp="2024-05-01T12:00:00Z" />
//                     (a performance sample; interval in seconds, 300 if absent; timestamp UTC, if absent the load time, one for all)
//     <machine ... registered="false" />   (in no inventory: only its files, the .vmx and disk, on the datastore)
//   </datacenter>
//   <customizationSpec name="win-spec" type="Windows" />
// </vcenter>
// A file may hold several <vcenter> elements under one root element.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace EvteTo.vSphere
{
    public partial class VimInventory
    {
        public const string InventorySetting = "EvteTo.vSphere.Inventory";

        private static bool fileLoaded;

        /// <summary>Loads the file of the setting, once, before the first server is looked up.</summary>
        private static void LoadInventoryFile()
        {
            lock (Servers)
            {
                if (fileLoaded)
                {
                    return;
                }
                fileLoaded = true;
                var file = ConfigurationManager.AppSettings[InventorySetting];
                if (!string.IsNullOrEmpty(file))
                {
                    Load(file);
                }
            }
        }

        /// <summary>Registers every vCenter the inventory file describes.</summary>
        public static void Load(string file)
        {
            var root = XDocument.Load(file).Root;
            foreach (var element in root.Name == "vcenter" ? new[] { root } : root.Elements("vcenter").ToArray())
            {
                var inventory = Register(Text(element, "url"), Text(element, "username"), Text(element, "password"));
                foreach (var datacenter in element.Elements("datacenter"))
                {
                    inventory.LoadDatacenter(datacenter);
                }
                foreach (var spec in element.Elements("customizationSpec"))
                {
                    inventory.AddCustomizationSpec(Text(spec, "name"), Text(spec, "type"), new CustomizationSpec { globalIPSettings = new CustomizationGlobalIPSettings() });
                }
            }
        }

        private void LoadDatacenter(XElement element)
        {
            var datacenter = AddDatacenter(Text(element, "name"));
            var loaded = DateTime.UtcNow;
            var hosts = new Dictionary<string, ManagedObjectReference>();
            Action<ManagedObjectReference, XElement> addHost = (parent, host) =>
                hosts[Text(host, "name")] = AddHost(parent, Text(host, "name"), (short)Number(host, "cpus"), Number(host, "memoryGB") << 30);
            foreach (var cluster in element.Elements("cluster"))
            {
                var clusterRef = AddCluster(datacenter, Text(cluster, "name"), (bool?)cluster.Attribute("drs") ?? false, (bool?)cluster.Attribute("ha") ?? false);
                foreach (var host in cluster.Elements("host"))
                {
                    addHost(clusterRef, host);
                }
            }
            foreach (var host in element.Elements("host"))
            {
                addHost(datacenter, host);
            }
            Func<XElement, string, ManagedObjectReference[]> named = (e, name) => ((string)e.Attribute(name) ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => hosts[n.Trim()]).ToArray();
            var datastores = element.Elements("datastore").ToDictionary(d => Text(d, "name"), d => AddDatastore(datacenter, Text(d, "name"),
                (string)d.Attribute("type") ?? "VMFS", Number(d, "capacityGB") << 30, Number(d, "usedGB") << 30, named(d, "hosts")));
            foreach (var datastore in element.Elements("datastore").Where(d => d.Attribute("nfsPath") != null))
            {
                SetNfsExport(datastores[Text(datastore, "name")], Text(datastore, "nfsHost"), Text(datastore, "nfsPath"));
            }
            foreach (var file in element.Elements("file"))
            {
                AddFile(datastores[Text(file, "datastore")], Text(file, "path"), Number(file, "sizeMB") << 20);
            }
            var networks = element.Elements("network").ToDictionary(n => Text(n, "name"), n => AddNetwork(datacenter, Text(n, "name"), named(n, "hosts")));
            foreach (var machine in element.Elements().Where(e => e.Name == "template" || e.Name == "machine"))
            {
                var machineNetworks = ((string)machine.Attribute("networks") ?? string.Empty)
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => networks[n.Trim()]).ToArray();
                var vm = AddVirtualMachine(hosts[Text(machine, "host")], (string)machine.Attribute("folder") ?? string.Empty, Text(machine, "name"),
                    (int)Number(machine, "cpus"), (int)Number(machine, "memoryMB"), datastores[Text(machine, "datastore")],
                    Number(machine, "diskGB") << 20, machine.Name == "template", (string)machine.Attribute("guestId") ?? "otherGuest", machineNetworks);
                foreach (var snapshot in machine.Elements("snapshot"))
                {
                    AddSnapshot(vm, (int)Number(snapshot, "id"), Text(snapshot, "name"));
                }
                foreach (var sample in machine.Elements("sample"))
                {
                    AddPerformanceSample(vm, Text(sample, "counter"), (int?)sample.Attribute("interval") ?? 300,
                        sample.Attribute("timestamp") == null ? loaded : ((DateTime)sample.Attribute("timestamp")).ToUniversalTime(), Number(sample, "value"));
                }
                if ((bool?)machine.Attribute("registered") == false)
                {
                    UnregisterVirtualMachine(vm);
                }
            }
        }

        private static string Text(XElement element, string name)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "<{0}> of the inventory has no {1}.", element.Name, name));
            }
            return attribute.Value;
        }

        private static long Number(XElement element, string name)
        {
            return long.Parse(Text(element, name), CultureInfo.InvariantCulture);
        }
    }
}
