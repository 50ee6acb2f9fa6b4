/*
 * Tests the AmazonWSModel context's helper methods against a repository started for each test. The
 * helpers add keys, regions, zones and volumes, attach a volume to the right instance, and disable
 * reservations and blueprints that lack required settings. Every read goes through a new context
 * from Amazon() or Management(), so assertions see only what was saved.
 */
using System;
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Common.Enums;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;
using Xunit;

namespace WellaNor.AmazonWSModel.Tests
{
    public class AmazonWSModelEntitiesExtensionsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test starts and disposes its own
        /// repository.
        /// </summary>
        private readonly RepositoryStandIn repository = new RepositoryStandIn();

        public AmazonWSModelEntitiesExtensionsTests()
        {
            repository.Start();
        }

        public void Dispose()
        {
            repository.Dispose();
        }

        private AmazonWSModelEntities Amazon()
        {
            return ModelContextFactory.CreateModelContext<AmazonWSModelEntities>(repository.GetServiceUri("AmazonWSModel"));
        }

        private ManagementModelEntities Management()
        {
            return ModelContextFactory.CreateModelContext<ManagementModelEntities>(repository.GetServiceUri("ManagementModel"));
        }

        /// <summary>
        /// Builds an access key, a region under it and one zone named after the region plus a;
        /// AddAccessKey must report true because the key is new.
        /// </summary>
        private static AvailabilityZone AddZone(AmazonWSModelEntities model, string accessKeyId, string regionName)
        {
            var accessKey = new AccessKey { AmazonAccessKeyID = accessKeyId };
            var region = new Region { Name = regionName };
            var zone = new AvailabilityZone { Name = regionName + "a" };
            Assert.True(model.AddAccessKey(accessKey));
            model.AddRegion(accessKey, region);
            model.AddAvailabilityZone(region, zone);
            return zone;
        }

        [Fact]
        public void AttachingAVolumeFindsTheInstanceOfTheGivenAccessKeyAndRegionOnly()
        {
            var model = Amazon();
            var zone = AddZone(model, "AK1", "us-east-1");
            // The second zone has the same region name under another key, and both instances use
            // the id i-1. The attach therefore has to tell them apart by key and region.
            var otherZone = AddZone(model, "AK2", "us-east-1");
            var instance = new Instance { AmazonInstanceId = "i-1", VirtualMachineId = Guid.NewGuid() };
            var otherInstance = new Instance { AmazonInstanceId = "i-1", VirtualMachineId = Guid.NewGuid() };
            model.AddToInstances(otherInstance);
            model.SetLink(otherInstance, i => i.AvailabilityZone, otherZone);
            model.AddToInstances(instance);
            model.SetLink(instance, i => i.AvailabilityZone, zone);
            // The volume starts without an instance.
            model.AddElasticBlockStorageVolume(zone, null, new ElasticBlockStorageVolume { AmazonEbsVolumeId = "vol-1" });
            model.SaveChanges();
            // A key id already saved is refused with false rather than added twice.
            Assert.False(model.AddAccessKey(new AccessKey { AmazonAccessKeyID = "AK1" }));

            var work = Amazon();
            work.AttachInstanceToElasticBlockStorageVolume("AK1", "us-east-1", "i-1", "vol-1");
            work.SaveChanges();
            // A key with no matching instance throws ArgumentException.
            Assert.Throws<ArgumentException>(() => work.AttachInstanceToElasticBlockStorageVolume("AK3", "us-east-1", "i-1", "vol-1"));

            var volume = Amazon().ElasticBlockStorageVolumes.Expand(v => v.Instance).ToList().Single();
            // The volume ends up linked to the instance under AK1, not its namesake under AK2.
            Assert.Equal(instance.Id, volume.Instance.Id);
        }

        [Fact]
        public void AddingAVolumeWithAnInstanceLinksItToThatInstance()
        {
            var model = Amazon();
            var zone = AddZone(model, "AK1", "us-east-1");
            var instance = new Instance { AmazonInstanceId = "i-1", VirtualMachineId = Guid.NewGuid() };
            model.AddToInstances(instance);
            model.SetLink(instance, i => i.AvailabilityZone, zone);
            // Given an instance, the add reports true, and the saved volume is read back linked to
            // it.
            Assert.True(model.AddElasticBlockStorageVolume(zone, instance, new ElasticBlockStorageVolume { AmazonEbsVolumeId = "vol-1" }));
            model.SaveChanges();

            var volume = Amazon().ElasticBlockStorageVolumes.Expand(v => v.Instance).ToList().Single();
            Assert.Equal(instance.Id, volume.Instance.Id);
        }

        [Fact]
        public void ValidationDisablesIncompleteReservationsAndBlueprintsOnly()
        {
            var management = Management();
            var complete = new HostReservation { HostReservationID = Guid.NewGuid(), HostReservationName = "complete", MachineType = (byte)MachineType.Cloud, Enabled = true };
            var noSecurityGroup = new HostReservation { HostReservationID = Guid.NewGuid(), HostReservationName = "no group", MachineType = (byte)MachineType.Cloud, Enabled = true };
            var blueprint = new WellaNor.ManagementModel.VirtualMachineTemplate { VirtualMachineTemplateID = Guid.NewGuid(), VirtualMachineTemplateName = "no image", MachineType = (byte)MachineType.Cloud, Enabled = true };
            management.AddToHostReservations(complete);
            management.AddToHostReservations(noSecurityGroup);
            management.AddToVirtualMachineTemplates(blueprint);
            // The management rows are saved first; the Amazon rows below refer to their ids.
            management.SaveChanges();

            var model = Amazon();
            var zone = AddZone(model, "AK1", "us-east-1");
            var group = new SecurityGroup { Name = "web" };
            model.AddToSecurityGroups(group);
            // The complete reservation has both a security group and a zone, and the incomplete
            // one has only a zone. The blueprint's Amazon entry sets only its key pair selection.
            var completeReservation = new AmazonHostReservation { HostReservationId = complete.HostReservationID, KeyPairSelection = "NotSpecified" };
            model.AddToAmazonHostReservations(completeReservation);
            model.AddLink(completeReservation, r => r.SecurityGroups, group);
            model.AddLink(completeReservation, r => r.AvailabilityZones, zone);
            var incompleteReservation = new AmazonHostReservation { HostReservationId = noSecurityGroup.HostReservationID, KeyPairSelection = "NotSpecified" };
            model.AddToAmazonHostReservations(incompleteReservation);
            model.AddLink(incompleteReservation, r => r.AvailabilityZones, zone);
            model.AddToAmazonVirtualMachineTemplates(new AmazonVirtualMachineTemplate { VirtualMachineTemplateId = blueprint.VirtualMachineTemplateID, KeyPairSelection = "NotSpecified" });
            model.SaveChanges();

            // Validation runs on fresh contexts of both models, and a third management context
            // reads the result.
            Amazon().ValidateReservationsAndBlueprints(Management());

            var check = Management();
            var reservations = check.HostReservations.ToList();
            // Only the complete reservation stays enabled; the reservation lacking a security
            // group and the blueprint are disabled.
            Assert.True(reservations.Single(r => r.HostReservationID == complete.HostReservationID).Enabled);
            Assert.False(reservations.Single(r => r.HostReservationID == noSecurityGroup.HostReservationID).Enabled);
            Assert.False(check.VirtualMachineTemplates.ToList().Single().Enabled);
        }
    }
}
