using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EvteTo.vSphere;
using WellaNor.Common.Utils;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Utils;
using Xunit;
using WorkItem = WellaNor.Common.WorkItems.WorkItem;

namespace WellaNor.Vrm.Agent.vSphere.Tests
{
    /// <summary>
    /// The agent as the host loads it (017's agent factory, the configured endpoint "vc1" read from
    /// the repository stand-in) runs work items against an in-memory vCenter at that endpoint's
    /// address. Each test builds its own vCenter inventory.
    /// </summary>
    public class VSphereAgentTests
    {
        /// <summary>
        /// The inventory is registered at this address and the stored endpoint's ManagementUri is
        /// set to it, so the agent's connections reach the in-memory inventory.
        /// </summary>
        private const string SdkUrl = "https://vc1.test/sdk";
        private const string UserName = "administrator@vsphere.local";
        private const string Password = "secret";
        /// <summary>
        /// Passed as both the endpoint identity and the host identity in every work item; it
        /// matches the DC1 datacenter and Cluster1 cluster built in the constructor.
        /// </summary>
        private const string ClusterPath = "Datacenters/DC1/host/Cluster1";
        /// <summary>
        /// Datastore sizes and free space are in bytes, while disk capacities are checked in KB: 20
        /// GB is asserted as 20L * 1024 * 1024.
        /// </summary>
        private const long GB = 1024L * 1024 * 1024;

        private static readonly Lazy<RepositoryStandIn> Repository = new Lazy<RepositoryStandIn>(StartRepository);

        private readonly VimInventory inventory;
        private readonly ManagedObjectReference esx1;
        private readonly ManagedObjectReference esx2;
        private readonly ManagedObjectReference datastore;
        private readonly ManagedObjectReference network;
        private readonly IVRMProxyAgent agent;

        public VSphereAgentTests()
        {
            // Reading Value makes sure the repository and its endpoint record exist before the
            // agent is loaded below.
            GC.KeepAlive(Repository.Value);
            inventory = VimInventory.Register(SdkUrl, UserName, Password);
            var datacenter = inventory.AddDatacenter("DC1");
            var cluster = inventory.AddCluster(datacenter, "Cluster1", false, true);
            esx1 = inventory.AddHost(cluster, "esx1", 2, 64 * GB);
            esx2 = inventory.AddHost(cluster, "esx2", 2, 32 * GB);
            // The datastore is attached to both hosts.
            datastore = inventory.AddDatastore(datacenter, "ds1", "VMFS", 500 * GB, 100 * GB, esx1, esx2);
            network = inventory.AddNetwork(datacenter, "VM Network", esx1, esx2);
            // The only template. Its disk argument of 40 * 1024 * 1024 is a 40 GB disk counted in
            // KB, the size the clone tests request.
            inventory.AddVirtualMachine(esx1, "Templates", "tmpl-win", 1, 2048, datastore, 40 * 1024 * 1024, true, "windows7_64Guest", network);
            // The clone and customize tests refer to this specification by the name "win-spec".
            inventory.AddCustomizationSpec("win-spec", "Windows", new CustomizationSpec { globalIPSettings = new CustomizationGlobalIPSettings() });

            // The agent is loaded by its assembly-qualified type name rather than constructed
            // directly.
            agent = VRMAgentFactory<IVRMProxyAgent>.GetAgent("WellaNor.Vrm.Agent.vSphere.VSphereAgentService, WellaNor.Vrm.Agent.vSphere");
        }

        /// <summary>
        /// Starts the repository stand-in, names it in the app settings the contexts read, and
        /// stores the endpoint "vc1" with its (scrambled) credential.
        /// </summary>
        private static RepositoryStandIn StartRepository()
        {
            var repository = new RepositoryStandIn();
            repository.Start();
            // The file is written into the same folder as the running configuration file.
            var file = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "repository.config");
            new XElement("appSettings",
                new XElement("add", new XAttribute("key", ModelContextFactory.RepositoryAddressAppSetting), new XAttribute("value", new Uri(repository.BaseAddress, "repository/").ToString())),
                new XElement("add", new XAttribute("key", "InstanceName"), new XAttribute("value", "VSphereAgentTests"))).Save(file);
            Logs.Initialize(1);

            var context = ModelContextFactory.CreateModelContext<ManagementModelEntities>(repository.GetServiceUri("ManagementModel"));
            // The record holds the password in scrambled form, while the inventory was registered
            // with the plain constant.
            var credential = new ConnectionCredential { CredentialID = Guid.NewGuid(), UserName = UserName, Password = ScramblerHelpersClient.Scramble(Password) };
            var endpoint = new WellaNor.ManagementModel.ManagementEndpoint
            {
                ManagementEndpointID = Guid.NewGuid(),
                ManagementEndpointName = "vc1",
                ManagementUri = SdkUrl,
                InterfaceType = WellaNor.ManagementModel.ManagementEndpoint.VSphereInterfaceType,
                TrustAllCertificate = true
            };
            context.AddToConnectionCredentials(credential);
            context.AddToManagementEndpoints(endpoint);
            // SetLink needs both entities to be tracked already, so it has to come after the two
            // Add calls and before SaveChanges.
            context.SetLink(endpoint, "Credential", credential);
            context.SaveChanges();
            return repository;
        }

        /// <summary>
        /// Properties arrive as a flat list of name and value pairs, so the array has to have an
        /// even length.
        /// </summary>
        private static WorkItem NewWorkItem(string taskType, params string[] properties)
        {
            var bag = new Dictionary<string, string>
            {
                { "VirtualMachine.ManagementEndpoint.Name", "vc1" },
                { "VirtualMachine.ManagementEndpoint.Identity", ClusterPath },
                { "VirtualMachine.Admin.HostIdentity", ClusterPath }
            };
            for (int i = 0; i < properties.Length; i += 2)
            {
                // Assigning through the indexer lets a later pair replace a default or an earlier
                // pair that has the same key.
                bag[properties[i]] = properties[i + 1];
            }
            return new WorkItem { WorkItemID = Guid.NewGuid(), TaskType = taskType, Properties = bag };
        }

        private WorkItemResponse Run(string taskType, params string[] properties)
        {
            var response = agent.ProcessWorkitem(NewWorkItem(taskType, properties));
            // The response message becomes the failure text.
            Assert.True(response.Succeeded, response.Message);
            return response;
        }

        private ManagedObjectReference Machine(string name)
        {
            // Returns null when no machine has that name; the failure and destroy tests depend on
            // this.
            return inventory.FindByName("VirtualMachine", name);
        }

        private object Property(ManagedObjectReference obj, string path)
        {
            return inventory.GetProperty(obj, path);
        }

        private string AddMachine(string name)
        {
            // Test machines go into the "VRM" folder on esx1, powered off, with a 10 GB disk.
            var vm = inventory.AddVirtualMachine(esx1, "VRM", name, 1, 1024, datastore, 10 * 1024 * 1024, false, "rhel6_64Guest", network);
            // Work items identify a machine by this instance UUID, passed as
            // VirtualMachine.Admin.UUID.
            return (string)Property(vm, "config.instanceUuid");
        }

        [Fact]
        public void CloneWorkItemCopiesTheTemplateIntoTheMachineFolder()
        {
            // Read before the clone so the free capacity reported afterwards can be checked
            // against it.
            var freeBefore = (long)Property(datastore, "summary.freeSpace");

            var response = Run("CloneVM",
                "VirtualMachine.Admin.Name", "web01",
                "VirtualMachine.Admin.Owner", "jane@corp.example",
                "CloneFrom", "tmpl-win",
                "VirtualMachine.CPU.Count", "2",
                "VirtualMachine.Memory.Size", "4098",
                "VirtualMachine.Storage.Name", "ds1",
                "VirtualMachine.Disk0.Size", "40",
                "VirtualMachine.Network0.Name", "VM Network",
                "EvteTo.VirtualCenter.OperatingSystem", "windows7_64Guest");

            var vm = Machine("web01");
            Assert.Equal(response.Properties["VirtualMachine.Admin.UUID"], Property(vm, "config.instanceUuid"));
            // The clone is placed in a folder named "vRA", not in the template's "Templates"
            // folder.
            Assert.Equal("vRA", Property((ManagedObjectReference)Property(vm, "parent"), "name"));
            Assert.Equal(2, Property(vm, "config.hardware.numCPU"));
            // The requested 4098 MB comes out as 4096 MB on the machine.
            Assert.Equal(4096, Property(vm, "config.hardware.memoryMB"));
            Assert.Equal(VirtualMachinePowerState.poweredOff, Property(vm, "runtime.powerState"));
            // The owner is stored as a custom string field value on the machine.
            Assert.Contains(((CustomFieldValue[])Property(vm, "customValue")).OfType<CustomFieldStringValue>(), v => v.value == "jane@corp.example");
            Assert.Equal("ds1", response.Properties["VirtualMachine.Disk0.Storage"]);
            Assert.Equal("tmpl-win", response.Properties["VirtualMachine.Disk.CloneImage"]);
            Assert.True(inventory.FileExists(datastore, "web01/web01.vmdk"));
            // The report is in MB: with 100 GB free before the clone, it would read (100 - 40) ×
            // 1024 = 61440.
            Assert.Equal(((freeBefore - 40 * GB) / (1024 * 1024)).ToString(), response.Properties["VirtualMachine.Storage.FreeCapacityMB"]);
            // The reported MAC address must be the one on the clone's single network card.
            Assert.Equal(((VirtualEthernetCard)((VirtualHardware)Property(vm, "config.hardware")).device.OfType<VirtualEthernetCard>().Single()).macAddress,
                response.Properties["VirtualMachine.Network0.MacAddress"]);
        }

        [Fact]
        public void LinkedCloneWorkItemClonesFromTheTemplatesSnapshot()
        {
            // Gives the template snapshot 1, named "base", for the linked clone to use.
            inventory.AddSnapshot(Machine("tmpl-win"), 1, "base");

            var response = Run("CloneVM", "VirtualMachine.Admin.Name", "web04", "CloneFrom", "tmpl-win", "Clone_Type", "Linked",
                "Clone_SnapshotId", "1", "Clone_SnapshotName", "base", "VirtualMachine.Storage.Name", "ds1", "VirtualMachine.Disk0.Size", "40");

            var disk = ((VirtualHardware)Property(Machine("web04"), "config.hardware")).device.OfType<VirtualDisk>().Single();
            // A parent backing shows the disk is a child of the snapshot's disk rather than a full
            // copy.
            Assert.NotNull(((VirtualDiskFlatVer2BackingInfo)disk.backing).parent);
            // The first disk is reported as unit 0 on SCSI controller 0.
            Assert.Equal("SCSI (0:0)", response.Properties["VirtualMachine.Disk0.DeviceID"]);
        }

        [Fact]
        public void LinkedCloneWorkItemWithSnapshotIdMinusOneClonesFromTheCurrentSnapshot()
        {
            inventory.AddSnapshot(Machine("tmpl-win"), 1, "base");

            // Snapshot id -1 with an empty name selects the template's current snapshot.
            Run("CloneVM", "VirtualMachine.Admin.Name", "web06", "CloneFrom", "tmpl-win", "Clone_Type", "Linked",
                "Clone_SnapshotId", "-1", "Clone_SnapshotName", "", "VirtualMachine.Storage.Name", "ds1", "VirtualMachine.Disk0.Size", "40");

            var disk = ((VirtualHardware)Property(Machine("web06"), "config.hardware")).device.OfType<VirtualDisk>().Single();
            Assert.NotNull(((VirtualDiskFlatVer2BackingInfo)disk.backing).parent);
        }

        [Fact]
        public void FlexCloneWorkItemClonesTheTemplatesDisksOnTheFiler()
        {
            // An NFS datastore on the same two hosts, backed by the filer export set up below.
            var nfs = inventory.AddDatastore(inventory.FindByName("Datacenter", "DC1"), "nfs1", "NFS", 500 * GB, 0, esx1, esx2);
            inventory.SetNfsExport(nfs, "filer1.test", "/vol/vol1");
            inventory.AddVirtualMachine(esx1, "Templates", "tmpl-nfs", 1, 1024, nfs, 20 * 1024 * 1024, true, "rhel6_64Guest", network);
            var filer = global::NetApp.Manage.NaFiler.Register("filer1.test", "root", "filer-pass", "NetApp Release 8.2", 1, 19);
            // The filer gets the flex_clone licence and an export that matches the datastore's
            // export path.
            filer.License("flex_clone");
            filer.Export("/vol/vol1", "/vol/vol1");
            // A descriptor file and its flat data file, so the template's disk exists on the
            // filer.
            filer.PutFile("/vol/vol1/tmpl-nfs/tmpl-nfs.vmdk", "RW 41943040 VMFS \"tmpl-nfs-flat.vmdk\"\n");
            filer.PutFile("/vol/vol1/tmpl-nfs/tmpl-nfs-flat.vmdk", "blocks");
            var context = ModelContextFactory.CreateModelContext<ManagementModelEntities>(Repository.Value.GetServiceUri("ManagementModel"));
            var credential = new ConnectionCredential { CredentialID = Guid.NewGuid(), UserName = "root", Password = ScramblerHelpersClient.Scramble("filer-pass") };
            // A second endpoint for the filer; the work item below passes its ID as
            // NetApp.ManagementEndpoint.Identity.
            var endpoint = new WellaNor.ManagementModel.ManagementEndpoint { ManagementEndpointID = Guid.NewGuid(), ManagementEndpointName = "filer1", ManagementUri = "filer1.test", InterfaceType = "NetAppOnTapp" };
            context.AddToConnectionCredentials(credential);
            context.AddToManagementEndpoints(endpoint);
            context.SetLink(endpoint, "Credential", credential);
            context.SaveChanges();

            Run("CloneVM", "VirtualMachine.Admin.Name", "web05", "CloneFrom", "tmpl-nfs", "VirtualMachine.Storage.Name", "nfs1",
                "NetApp.ManagementEndpoint.Identity", endpoint.ManagementEndpointID.ToString(), "VirtualMachine.Memory.Size", "1024", "VirtualMachine.Disk0.Size", "20");

            var disk = ((VirtualHardware)Property(Machine("web05"), "config.hardware")).device.OfType<VirtualDisk>().Single();
            // The cloned disk is stored in the new machine's folder on nfs1 with a "-001" suffix.
            Assert.Equal("[nfs1] web05/web05-001.vmdk", ((VirtualDeviceFileBackingInfo)disk.backing).fileName);
            Assert.Equal(20L * 1024 * 1024, disk.capacityInKB);
        }

        [Fact]
        public void RegisterVmxWorkItemRegistersTheMachineWhoseFilesLieOnTheDatastore()
        {
            // The machine is unregistered after being added, so its files stay on the datastore
            // but the inventory no longer lists it.
            var vm = inventory.AddVirtualMachine(esx1, "VRM", "old02", 1, 1024, datastore, 10 * 1024 * 1024, false, "rhel6_64Guest", network);
            inventory.UnregisterVirtualMachine(vm);

            Run("RegisterVmx", "VirtualMachine.Admin.Name", "new02", "VirtualMachine.Storage.Name", "ds1",
                "__VirtualMachine.Clone0.VmxName", "old02.vmx", "__VirtualMachine.Clone0.VmName", "new02");

            // The new machine is registered from old02's existing .vmx path.
            Assert.Equal("[ds1] old02/old02.vmx", Property(Machine("new02"), "config.files.vmPathName"));
        }

        [Fact]
        public void MountCDWorkItemInsertsTheIsoIntoTheMachinesDrive()
        {
            // 600 << 20 equals 600 × 1,048,576.
            inventory.AddFile(datastore, "iso/win.iso", 600 << 20);
            var uuid = Run("CreateVM", "VirtualMachine.Admin.Name", "db02", "VirtualMachine.Storage.Name", "ds1", "VirtualMachine.Disk0.Size", "10",
                "VirtualMachine.Memory.Size", "1024", "EvteTo.VirtualCenter.OperatingSystem", "rhel6_64").Properties["VirtualMachine.Admin.UUID"];

            // The ISO location names the datastore, and the ISO name is the path within that
            // datastore.
            Run("MountCD", "VirtualMachine.Admin.Name", "db02", "VirtualMachine.Admin.UUID", uuid, "Image.ISO.Location", "ds1", "Image.ISO.Name", "iso/win.iso");

            var cdrom = ((VirtualHardware)Property(Machine("db02"), "config.hardware")).device.OfType<VirtualCdrom>().Single();
            Assert.Equal("[ds1] iso/win.iso", ((VirtualCdromIsoBackingInfo)cdrom.backing).fileName);
        }

        [Fact]
        public void CloneWorkItemOfAMissingTemplateFails()
        {
            // Calls ProcessWorkitem directly, because Run would fail the test on an unsuccessful
            // response.
            var response = agent.ProcessWorkitem(NewWorkItem("CloneVM", "VirtualMachine.Admin.Name", "web02", "CloneFrom", "no-such-template", "VirtualMachine.Storage.Name", "ds1"));

            Assert.False(response.Succeeded);
            Assert.Contains("no-such-template", response.Message);
            // A failed clone leaves no machine under the requested name.
            Assert.Null(Machine("web02"));
        }

        [Fact]
        public void CreateWorkItemBuildsTheMachineWithItsDisksAndNetwork()
        {
            var response = Run("CreateVM",
                "VirtualMachine.Admin.Name", "db01",
                "VirtualMachine.CPU.Count", "4",
                "VirtualMachine.Memory.Size", "8192",
                "VirtualMachine.Storage.Name", "ds1",
                "VirtualMachine.Disk0.Size", "20",
                "VirtualMachine.Disk1.Size", "100",
                "VirtualMachine.Network0.Name", "VM Network",
                "EvteTo.VirtualCenter.OperatingSystem", "rhel6_64");

            var vm = Machine("db01");
            var hardware = (VirtualHardware)Property(vm, "config.hardware");
            Assert.Equal(response.Properties["VirtualMachine.Admin.UUID"], Property(vm, "config.instanceUuid"));
            // The requested "rhel6_64" is stored as the guest id "rhel6_64Guest".
            Assert.Equal("rhel6_64Guest", Property(vm, "config.guestId"));
            // Disks appear in request order: Disk0 at 20 GB and Disk1 at 100 GB, both in KB.
            Assert.Equal(new[] { 20L * 1024 * 1024, 100L * 1024 * 1024 }, hardware.device.OfType<VirtualDisk>().Select(d => d.capacityInKB).ToArray());
            // No card type is requested, and the machine ends up with an E1000 card.
            Assert.IsType<VirtualE1000>(hardware.device.OfType<VirtualEthernetCard>().Single());
            Assert.Equal(new[] { network }, (ManagedObjectReference[])Property(vm, "network"));
            Assert.True(inventory.FileExists(datastore, "db01/db01.vmx"));
            // The requested disk size is echoed back in the response.
            Assert.Equal("100", response.Properties["VirtualMachine.Disk1.Size"]);
        }

        [Fact]
        public void PowerWorkItemsTurnTheMachineOnAndOff()
        {
            var uuid = AddMachine("app01");
            // The same name and UUID pair identifies the machine for both power work items.
            var properties = new[] { "VirtualMachine.Admin.Name", "app01", "VirtualMachine.Admin.UUID", uuid };

            Run("PowerOn", properties);
            Assert.Equal(VirtualMachinePowerState.poweredOn, Property(Machine("app01"), "runtime.powerState"));

            Run("PowerOff", properties);
            Assert.Equal(VirtualMachinePowerState.poweredOff, Property(Machine("app01"), "runtime.powerState"));
        }

        [Fact]
        public void ShutdownWorkItemOnAnAgentBuiltWithTheRepositoryServiceShutsTheGuestDown()
        {
            var uuid = AddMachine("app04");
            var properties = new[] { "VirtualMachine.Admin.Name", "app04", "VirtualMachine.Admin.UUID", uuid };
            Run("PowerOn", properties);
            // Built directly with a RepositoryServiceProvider and the endpoint name "vc1", instead
            // of through the factory.
            var serviceAgent = new VSphereAgentService(null, new RepositoryServiceProvider(), "vc1", true, new Dictionary<string, string>());

            // The machine was powered on above, so finishing powered off shows the shutdown took
            // effect.
            var response = serviceAgent.ProcessWorkitem(NewWorkItem("Shutdown", properties));

            Assert.True(response.Succeeded, response.Message);
            Assert.Equal(VirtualMachinePowerState.poweredOff, Property(Machine("app04"), "runtime.powerState"));
        }

        [Fact]
        public void ReconfigureWorkItemChangesMemoryAndAddsADisk()
        {
            var uuid = AddMachine("app02");

            // Disk0 keeps its existing 10 GB, and Disk1 is a new 5 GB disk.
            var response = Run("ReconfigureVM",
                "VirtualMachine.Admin.Name", "app02",
                "VirtualMachine.Admin.UUID", uuid,
                "VirtualMachine.CPU.Count", "2",
                "VirtualMachine.Memory.Size", "2048",
                "VirtualMachine.Storage.Name", "ds1",
                "VirtualMachine.Disk0.Size", "10",
                "VirtualMachine.Disk1.Size", "5");

            var vm = Machine("app02");
            var disks = ((VirtualHardware)Property(vm, "config.hardware")).device.OfType<VirtualDisk>().ToArray();
            Assert.Equal(2048, Property(vm, "config.hardware.memoryMB"));
            Assert.Equal(2, Property(vm, "config.hardware.numCPU"));
            Assert.Equal(new[] { 10L * 1024 * 1024, 5L * 1024 * 1024 }, disks.Select(d => d.capacityInKB).ToArray());
            // The new disk's backing UUID is reported back under Disk1.
            Assert.Equal(((VirtualDiskFlatVer2BackingInfo)disks[1].backing).uuid, response.Properties["VirtualMachine.Disk1.UUID"]);
        }

        [Fact]
        public void DestroyWorkItemRemovesTheMachineAndItsFiles()
        {
            var uuid = AddMachine("old01");
            // Checks the precondition so the later file check proves the files were removed.
            Assert.True(inventory.FileExists(datastore, "old01/old01.vmdk"));

            Run("DestroyVM", "VirtualMachine.Admin.Name", "old01", "VirtualMachine.Admin.UUID", uuid, "VirtualMachine.Storage.Name", "ds1");

            Assert.Null(Machine("old01"));
            // Both the disk and the .vmx file are gone after the destroy.
            Assert.False(inventory.FileExists(datastore, "old01/old01.vmdk"));
            Assert.False(inventory.FileExists(datastore, "old01/old01.vmx"));
        }

        [Fact]
        public void CustomizeWorkItemAppliesTheSpecificationAndWaitsForTheGuest()
        {
            var uuid = AddMachine("web03");

            // The task type is given in lower case here and is still accepted.
            Run("customizevm",
                "VirtualMachine.Admin.Name", "web03",
                "VirtualMachine.Admin.UUID", uuid,
                "CloneSpec", "win-spec",
                "CustomizeVMTimeout", "00:01:00",
                "VirtualMachine.Network0.Name", "VM Network");

            var vm = Machine("web03");
            Assert.Equal(VirtualMachinePowerState.poweredOn, Property(vm, "runtime.powerState"));
            // After customization the machine is powered on and its guest host name matches the
            // machine name.
            Assert.Equal("web03", Property(vm, "guest.hostName"));
        }

        [Fact]
        public void CollectInventoryWorkItemReportsHostsStorageNetworksAndMachines()
        {
            AddMachine("app03");
            // After this change esx2 is left out of the host list asserted below.
            inventory.SetHostState(esx2, HostSystemConnectionState.connected, true);

            // Only the default endpoint and cluster properties are sent.
            var response = Run("CollectInventory");

            // The collection comes back as a file named in the response, not inline.
            var collection = DataCollection.Deserialize(response.Properties[PropertyBagKeys.AttachmentFile]);
            Assert.Equal(CollectionStatus.Success, collection.Status);
            Assert.Equal("vc1", collection.ManagementEnpointName);
            // Returns the sorted names of the collected objects of one type, so the asserts do not
            // depend on collection order.
            Func<CollectedObjectType, string[]> names = type => collection.Children.Where(o => o.Type == type).Select(o => o["Name"]).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "Cluster1" }, names(CollectedObjectType.Cluster));
            Assert.Equal(new[] { "esx1" }, names(CollectedObjectType.Host));
            Assert.Equal(new[] { "ds1" }, names(CollectedObjectType.Storage));
            Assert.Equal(new[] { "VM Network" }, names(CollectedObjectType.Network));
            // The template is collected as a machine alongside app03.
            Assert.Equal(new[] { "app03", "tmpl-win" }, names(CollectedObjectType.VirtualMachine));
            var machine = collection.Children.Single(o => o["Name"] == "app03");
            // A powered-off machine is reported with the state "Off".
            Assert.Equal("Off", machine["State"]);
            Assert.Single(machine.Children.Where(c => c.Type == CollectedObjectType.VirtualMachineDisk));
        }

        [Fact]
        public void TestConnectionWorkItemChecksTheCredentials()
        {
            // The work item carries its own address, user and scrambled password instead of using
            // the stored endpoint.
            Func<string, WorkItem> test = password => NewWorkItem("TestConnection",
                "TestConnection.Endpoint.Address", SdkUrl,
                "TestConnection.Endpoint.Username", UserName,
                "TestConnection.Endpoint.Password", ScramblerHelpers.Scramble(password),
                "TestConnection.Endpoint.TrustAllCertificates", "true");

            Assert.True(agent.ProcessWorkitem(test(Password)).Succeeded);

            // A wrong password gives an unsuccessful response rather than an exception.
            Assert.False(agent.ProcessWorkitem(test("wrong")).Succeeded);
        }
    }
}
