using System;
using System.IO;
using System.Text;
using Xunit;

// Mono 6.8 (arm64) can crash (SIGSEGV while loading types or references) when the test classes,
// all started at once on their own threads, load them at the same moment: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.Licensing.Model.Client.Tests
{
    public class LicenseRefusalTests
    {
        // Well-formed, with a made-up signature: no verifying key is embedded, so it can never verify.
        private const string MadeUpLicense =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<wellaNorLicense version=\"1.0\" xmlns=\"http://www.wellanor.com/schemas/2009/Licensing/\">" +
            "<product name=\"CDK\" version=\"1.0\" company=\"Test\"><feature>DeveloperEdition</feature></product>" +
            "<serialNumber>0001</serialNumber>" +
            "<signature>AAECAwQFBgcICQ==</signature>" +
            "</wellaNorLicense>";

        [Fact]
        public void UnverifiableLicenceIsRefusedAndEveryUseAfterItToo()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic.xml");
            File.WriteAllText(path, MadeUpLicense, Encoding.UTF8);
            try
            {
                // The key lookup fails before any signature is compared; only XmlLicenseException is mapped, so the
                // caller of Initialize sees that failure.
                Assert.Throws<ArgumentNullException>(() => LicenseFactory.Initialize("CDK", "1.0", path, true));

                // Nothing was loaded: every use of the licence is refused.
                var refused = Assert.Throws<InvalidLicenseException>(() => LicenseFactory.License.CheckFeatureLicensed(LicenseFeatures.DeveloperEdition));
                Assert.Equal(LicenseFailureReason.LicensingNotInitialized, refused.FailureReason);
                Assert.Throws<InvalidLicenseException>(() => LicenseFactory.License.FeatureLicensed(LicenseFeatures.DeveloperEdition));
                Assert.Throws<InvalidLicenseException>(() => LicenseFactory.License.CheckLicensePerOperation(LicenseOperation.CreateVirtualHost));
            }
            finally
            {
                LicenseFactory.License.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void MalformedLicenceIsAnInvalidLicenseFileKeptForLaterChecks()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic.xml");
            File.WriteAllText(path, "<wellaNorLicense>", Encoding.UTF8);
            try
            {
                var failure = Assert.Throws<InvalidLicenseException>(() => LicenseFactory.Initialize("CDK", "1.0", path, true));
                Assert.Equal(LicenseFailureReason.InvalidLicenseFile, failure.FailureReason);
                Assert.Contains(path, failure.Message);
                Assert.False(LicenseFactory.License.Initialized);
                Assert.Same(failure, Assert.Throws<InvalidLicenseException>(() => LicenseFactory.License.CheckFeatureLicensed(LicenseFeatures.RealIntegration)));
                LicenseFactory.License.Dispose();

                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("not a licence")))
                {
                    Assert.Equal(LicenseFailureReason.InvalidLicenseFile,
                                 Assert.Throws<InvalidLicenseException>(() => LicenseFactory.Initialize("CDK", "1.0", stream, true)).FailureReason);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
