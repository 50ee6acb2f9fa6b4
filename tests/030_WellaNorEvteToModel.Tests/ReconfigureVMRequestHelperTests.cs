/*
 * Exercises ReconfigureVMRequestHelper.CreateRequest end to end against the repository, submitting
 * one resource request twice for a machine saved through the management model. The machine comes
 * with its owner, reservation, group, disks and disk properties. The first submission is refused
 * by the reservation's memory check and leaves no stored request. After the reservation is
 * enlarged, the same request is stored with its CPU, memory, storage and network changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using WellaNor.EvteToModel.Common;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.Tracking;
using Xunit;

namespace WellaNor.EvteToModel.Tests
{
    public class ReconfigureVMRequestHelperTests
    {
        public ReconfigureVMRequestHelperTests()
        {
            // The stand-in and the settings pointing at it come first; then, as a host does at startup, logging and
            // auditing are set to go to the repository's tracking model.
            _ = SharedRepository.Instance;
            Logs.Initialize(TrackingSourceId);
            RepoAuditing.Initialize(TrackingSourceId);
        }

        /// <summary>
        /// The same source id goes to both logging and auditing in the constructor, which xUnit
        /// runs before each test.
        /// </summary>
        private const short TrackingSourceId = 1;

        [Fact]
        public void ReconfigureRequestIsBuiltFromTheResourceRequestAndCheckedAgainstTheReservation()
        {
            // A machine with two 40 GB disks (the second labelled D) on a reservation of 3 GB memory of a group, owned by its requester.
            var machineId = Guid.NewGuid();
            var management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var user = new User { UserID = 7, UserName = "alice" };
            var group = new ProvisioningGroup { GroupID = Guid.NewGuid(), GroupName = "Development" };
            var reservation = new HostReservation { HostReservationID = Guid.NewGuid(), HostReservationName = "Dev", ReservationMemorySizeMB = 3072 };
            var template = new VirtualMachineTemplate { VirtualMachineTemplateID = Guid.NewGuid() };
            var machine = new VirtualMachine { VirtualMachineID = machineId, VirtualMachineName = "vm-1", VMCPUs = 2, VMTotalMemoryMB = 2048, VMTotalStorageGB = 80 };
            management.AddToUsers(user);
            management.AddToProvisioningGroups(group);
            management.AddToHostReservations(reservation);
            management.AddToVirtualMachineTemplates(template);
            management.AddToVirtualMachines(machine);
            management.SetLink(reservation, r => r.ProvisioningGroup, group);
            management.SetLink(machine, m => m.HostReservation, reservation);
            management.SetLink(machine, m => m.VirtualMachineTemplate, template);
            management.SetLink(machine, m => m.Owner, user);
            // Adds one named machine property and links it both ways: into the machine's property
            // collection and back to the machine. The disks' external ids and the D label are
            // recorded this way.
            Action<string, string> property = (name, value) =>
            {
                var p = new VirtualMachineProperty { PropertyName = name, PropertyValue = value };
                management.AddToVirtualMachineProperties(p);
                management.AddLink(machine, m => m.VirtualMachineProperties, p);
                management.SetLink(p, q => q.VirtualMachine, machine);
            };
            // Two 40 GB disks, disk-0 and disk-1, each with a matching
            // VirtualMachine.Disk{i}.ExternalID property, together making up the machine's 80 GB
            // total.
            for (int i = 0; i < 2; i++)
            {
                var disk = new VMDiskHardware { VMToStorageID = Guid.NewGuid(), ExternalDiskID = "disk-" + i, DiskName = "Hard disk " + (i + 1), Capacity = 40 };
                management.AddToVMDiskHardwares(disk);
                management.AddLink(machine, m => m.VMDiskHardware, disk);
                property("VirtualMachine.Disk" + i + ".ExternalID", "disk-" + i);
            }
            property("VirtualMachine.Disk1.Label", "D");
            management.SaveChanges();

            // More CPU and memory, the first disk grown to 60 GB, the second left out, a new 20 GB volume and a new network card.
            var request = new ResourceRequest
            {
                VirtualMachineId = machineId,
                RequestingUser = 7,
                Cpu = 4,
                Memory = 4096,
                StorageVolumes = new Collection<StorageVolume>
                {
                    new StorageVolume { ExternalId = "disk-0", CapacityInGB = 60 },
                    new StorageVolume { CapacityInGB = 20, Label = "E", StoragePath = "datastore-1" },
                },
                NetworkAdapters = new Collection<NetworkAdapter> { new NetworkAdapter { NetworkName = "Net-B" } },
            };

            // CreateRequest reports a refusal as returned text, empty on success, rather than by
            // throwing.
            string error = ReconfigureVMRequestHelper.CreateRequest(request);

            // The reservation's check refuses the memory: the request stops with that refusal, and its stored row is removed.
            Assert.Contains("3072 MB of memory left for this machine; 4096 is asked for", error);
            // Each call opens a new context and expands the storage and network rows, so the check
            // sees only saved rows.
            Func<ReconfigureRequest[]> storedRequests = () => ModelContextFactory.CreateModelContext<EvteToModelEntities>().ReconfigureRequests
                .Expand(r => r.ReconfigureRequestStorages).Expand(r => r.ReconfigureRequestNetworks)
                .Where(r => r.EntityId == machineId).ToList().ToArray();
            Assert.Empty(storedRequests());

            // With the memory on the reservation, the same request is stored as built.
            reservation.ReservationMemorySizeMB = 4096;
            management.UpdateObject(reservation);
            // With the reservation now at 4096 MB, exactly the amount asked for, the state
            // operation and its pending state are also in place before the second submission.
            management.AddToStateOperationDefinitions(new StateOperationDefinition { Id = 1, Name = "ReconfigureVM" });
            management.AddToStateOperationExecutionStates(new StateOperationExecutionState { Id = 1, Name = "ReconfigureVM.Pending" });
            management.SaveChanges();
            Assert.Equal(string.Empty, ReconfigureVMRequestHelper.CreateRequest(request));
            var stored = storedRequests().Single();
            // Initial values come from the saved machine (2 CPUs, 2048 MB) and requested ones from
            // the request (4 CPUs, 4096 MB).
            Assert.Equal(new[] { 2, 4, 2048, 4096 }, new[] { stored.InitialCPU, stored.RequestedCPU, stored.InitialMemoryMB, stored.RequestedMemoryMB });

            var storages = stored.ReconfigureRequestStorages.OrderBy(s => s.Operation).ToList();
            // Ordering by Operation gives three rows. Row 0 is the new 20 GB volume labelled E on
            // datastore-1. Row 1 is disk-1: the request left it out, so it asks for 0 GB while
            // keeping its 40 GB original and its D label from the property. Row 2 is disk-0, grown
            // from 40 to 60 GB.
            Assert.Equal(new[] { 0, 1, 2 }, storages.Select(s => s.Operation).ToArray());
            Assert.Equal(new object[] { 20, "E", "datastore-1" }, new object[] { storages[0].RequestedDiskSize, storages[0].DriveLetter, storages[0].StorageName });
            Assert.Equal(new object[] { "disk-1", "D", 40, 0 }, new object[] { storages[1].ExternalDiskId, storages[1].Label, storages[1].OriginalDiskSize, storages[1].RequestedDiskSize });
            Assert.Equal(new object[] { "disk-0", 40, 60 }, new object[] { storages[2].ExternalDiskId, storages[2].OriginalDiskSize, storages[2].RequestedDiskSize });
            // The one new adapter is stored with operation 0, the same code as the added volume.
            Assert.Equal(0, stored.ReconfigureRequestNetworks.Single().Operation);
            Assert.Equal("Net-B", stored.ReconfigureRequestNetworks.Single().RequestedNetworkName);
        }
    }
}
