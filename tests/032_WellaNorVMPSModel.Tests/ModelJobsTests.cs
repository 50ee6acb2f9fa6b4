/*
 * Exercises VMPS model classes in memory: case-insensitive property lists, host inventory that
 * reuses entries, image data round trips, scrambled e-mail credentials, request audits, entity
 * equality and DataContract serialization. Each test builds its own objects directly and checks
 * them with no shared state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using WellaNor.Common.Enums;
using WellaNor.Common.Tracking;
using WellaNor.Common.Utils;
using Xunit;

// Mono 6.8 (arm64) can crash (SIGSEGV while loading types or references) when the test classes,
// all started at once on their own threads, load them at the same moment: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.VMPS.Model.Tests
{
    public class ModelJobsTests
    {
        [Fact]
        public void PropertyListLooksUpIgnoringCaseAndMergesByName()
        {
            // The four entries collapse to three: names are trimmed and "disk0.size" matches "
            // Disk0.Size ". Its 15 replaces 10, while the first spelling, Disk0.Size, is kept.
            var list = new PropertyList
            {
                new NameValue(" Disk0.Size ", " 10 "),
                new NameValue("Disk1.Size", "20"),
                new NameValue("Disk3.Size", "40"),
                new NameValue("disk0.size", "15"),
            };

            Assert.Equal(3, list.Count);
            Assert.Equal(15, list.GetValueAs<int>("DISK0.SIZE"));
            Assert.Equal(7, list.GetValueAs("Missing", 7));
            // Only Disk0 and Disk1 are expected; Disk3, which follows the missing Disk2, is left
            // out.
            Assert.Equal(new[] { "Disk0.Size", "Disk1.Size" }, list.GetArrayProperty("Disk", ".Size").ConvertAll(nv => nv.Name));

            // Merging an existing name keeps the count at 3 and puts the updated Disk1.Size, now
            // 25, last, after Disk3.Size.
            list.Merge(new Dictionary<string, string> { { "Disk1.Size", "25" } });
            Assert.Equal("25", list[list.Count - 1].Value);
            Assert.Equal(3, list.Count);
        }

        [Fact]
        public void HostAddsInventoryOnceAndReusesExistingEntries()
        {
            var host = new HostFull { ID = System.Guid.NewGuid() };

            // NICs match by network name: the second call returns the first NIC, which keeps its
            // UniqueID nic-1.
            var nic = host.AddHostNicFromNetworkName("LAN", "nic-1");
            Assert.Same(nic, host.AddHostNicFromNetworkName("LAN", "nic-2"));
            Assert.Equal("nic-1", nic.UniqueID);
            Assert.Equal(host.ID, nic.HostID);

            // Resource pools also match by name, but the second call's id, rp-2, overwrites
            // UniqueID.
            var pool = host.AddResourcePoolFromName("Pool", "rp-1");
            Assert.Same(pool, host.AddResourcePoolFromName("Pool", "rp-2"));
            Assert.Equal("rp-2", pool.UniqueID);

            var storage = host.AddHostStorageFromName("ds1", "st-1");
            storage.UniqueID = "st-1";
            // The storage matches by UniqueID st-1 despite the new name, and the new name becomes
            // its StoragePath.
            Assert.Same(storage, host.AddHostStorageFromName("ds1-renamed", "st-1"));
            Assert.Equal("ds1-renamed", storage.StoragePath);
        }

        [Fact]
        public void ImageDataRoundTripsThroughBytes()
        {
            byte[] png;
            using (var bitmap = new Bitmap(3, 2))
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }

            ImageData data = ImageData.FromBytes(png);

            Assert.Equal("image/png", data.ContentType);
            using (Image image = data.ToImage())
            {
                Assert.Equal(new Size(3, 2), image.Size);
            }
            // An empty byte array gives null, not an empty ImageData.
            Assert.Null(ImageData.FromBytes(new byte[0]));
        }

        [Fact]
        public void ImageDataOfABitmapDrawnInMemoryIsStoredAsPng()
        {
            ImageData data;
            using (var bitmap = new Bitmap(3, 2))
            {
                // data is read only after the bitmap is disposed, and must still yield a 3 by 2
                // PNG.
                data = new ImageData(bitmap);
            }

            Assert.Equal("image/png", data.ContentType);
            using (Image image = data.ToImage())
            {
                Assert.Equal(ImageFormat.Png, image.RawFormat);
                Assert.Equal(new Size(3, 2), image.Size);
            }
        }

        [Fact]
        public void EmailProfileUnscramblesStoredPassword()
        {
            // The credential holds the scrambled password; GetNetworkCredential must return it
            // unscrambled.
            var profile = new EmailProfile
            {
                Credential = new Credential { UserName = "mailer", Password = ScramblerHelpers.Scramble("s3cret"), Domain = "corp" }
            };

            var credential = profile.GetNetworkCredential();

            Assert.Equal("s3cret", credential.Password);
            Assert.Equal("corp", credential.Domain);
            // An empty Credential gives null instead of a NetworkCredential.
            Assert.Null(new EmailProfile { Credential = new Credential() }.GetNetworkCredential());
        }

        [Fact]
        public void RequestAuditKeepsTrailButNotSpecificEntries()
        {
            var request = new ReclamationRequest { RequestID = Guid.NewGuid(), VirtualMachineName = "vm1" };

            // Only the Reject entry stays in AuditEntries; the SPECIFIC one is not kept there, and
            // the last entry carries the request's RequestID.
            request.AddRequestAudit(new RequestAudit { AuditType = RequestAuditType.Reject, User = "bob" });
            request.AddRequestAudit(new RequestAudit { AuditType = RequestAuditType.SPECIFIC, User = "sys" });

            Assert.Equal(RequestAuditType.Reject, request.AuditEntries.Single().AuditType);
            Assert.Equal(request.RequestID, request.LastAuditEntry.RequestID);
        }

        [Fact]
        public void UnsavedEntitiesOfOneTypeStayDistinct()
        {
            var first = new HostStorage { Name = "ds1" };
            var second = new HostStorage { Name = "ds2" };

            // Two storages with no saved id are unequal, and both fit in one HashSet.
            Assert.False(first.Equals(second));
            Assert.Equal(2, new HashSet<HostStorage> { first, second }.Count);
        }

        [Fact]
        public void StoragesWithoutUniqueIdAreAddedSeparately()
        {
            var host = new HostFull { ID = Guid.NewGuid() };

            // With a null UniqueID nothing matches, so each call adds its own storage.
            var first = host.AddHostStorageFromName("ds1", null);
            var second = host.AddHostStorageFromName("ds2", null);

            Assert.NotSame(first, second);
            Assert.Equal("ds1", first.StoragePath);
        }

        [Fact]
        public void EnterpriseAdminGroupExReadsBackFromDataContract()
        {
            var group = new EnterpriseAdminGroupEx { Name = "admins" };
            group.AddHostName("h1");
            // HostNames filled through AddHostName must survive a DataContract write and read.
            var serializer = new DataContractSerializer(typeof(EnterpriseAdminGroupEx));

            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, group);
                ms.Position = 0;
                var copy = (EnterpriseAdminGroupEx)serializer.ReadObject(ms);

                Assert.Equal(new[] { "h1" }, copy.HostNames);
            }
        }
    }
}
