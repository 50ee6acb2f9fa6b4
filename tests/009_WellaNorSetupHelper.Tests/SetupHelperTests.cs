using System;
using System.IO;
using System.Xml.Linq;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository.StandIn;
using WellaNor.Setup.Helper;
using WellaNor.Setup.Logger;
using Xunit;

namespace WellaNor.Setup.Helper.Tests
{
    public class SetupHelperTests : IDisposable
    {
        /// <summary>
        /// A Guid in "N" format is 32 hex digits with no dashes, which keeps each test instance in
        /// its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "setup-helper-" + Guid.NewGuid().ToString("N"));

        public SetupHelperTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Passing true deletes everything inside the folder as well, including every file
            // written by Write.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PropertyFileFillsTheInstallPropertiesAndRefusesUnknownNames()
        {
            // Called first so the property definitions are in place before
            // InitializeConfigProperties reads a file.
            SelfServiceConfigurationProperties.LoadConfigurationProperties();
            // The XML comment inside "website" must not count as an unknown property, because this
            // file is expected to pass.
            string good = Write("good.xml", new XElement("vCACProperties", new XElement("website",
                new XComment("site"), new XElement("WebsiteName", "Portal Site"), new XElement("HttpsPort", "8443"))));
            // "WebsitePort" is not one of the known names (HttpsPort is), so this file is expected
            // to fail.
            string bad = Write("bad.xml", new XElement("vCACProperties", new XElement("website", new XElement("WebsitePort", "1"))));
            string message;

            // The message is passed as the assert text, so a failure shows why the file was
            // refused.
            Assert.True(SelfServiceConfigurationProperties.InitializeConfigProperties(good, SELFSERVICE_FEATURE.SelfService, out message), message);
            Assert.Equal("Portal Site", SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteName));
            Assert.Equal("8443", SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.HttpsPort));

            Assert.False(SelfServiceConfigurationProperties.InitializeConfigProperties(bad, SELFSERVICE_FEATURE.SelfService, out message));
            // The refused element's name is expected in the message.
            Assert.Contains("WebsitePort", message);
        }

        [Fact]
        public void RemovalFeatureListAcceptsOnlyKnownFeatures()
        {
            SelfServiceConfigurationProperties.LoadConfigurationFeatures();

            // A single known feature comes back as a one-element list.
            Assert.Equal(new[] { "SelfService" }, SelfServiceConfigurationProperties.GetSelfServiceFeatureList("SelfService", ','));
            // One unknown name anywhere in the comma-separated list makes the whole call throw,
            // and the message names that entry.
            var error = Assert.Throws<InvalidOperationException>(() => SelfServiceConfigurationProperties.GetSelfServiceFeatureList("SelfService,Website", ','));
            Assert.Contains("Website", error.Message);
        }

        [Fact]
        public void PortalWebConfigPointsAtTheModelManagerAndTheLogFolder()
        {
            string logs = Path.Combine(folder, "Logs");
            // All six listeners start with the file name "old.log" and are expected to be moved
            // under the logs folder.
            Write("web.config", new XElement("configuration",
                new XElement("appSettings", new XElement("add", new XAttribute("key", "repositoryAddress"), new XAttribute("value", "https://localhost/repository/"))),
                new XElement("loggingConfiguration", new XElement("listeners",
                    new XElement("add", new XAttribute("name", "Debug Log File"), new XAttribute("fileName", "old.log")),
                    new XElement("add", new XAttribute("name", "Error Log File"), new XAttribute("fileName", "old.log")),
                    new XElement("add", new XAttribute("name", "Warning Log File"), new XAttribute("fileName", "old.log")),
                    new XElement("add", new XAttribute("name", "Info Log File"), new XAttribute("fileName", "old.log")),
                    new XElement("add", new XAttribute("name", "Trace Log File"), new XAttribute("fileName", "old.log")),
                    new XElement("add", new XAttribute("name", "All Log File"), new XAttribute("fileName", "old.log"))))));
            string message;

            Assert.True(InternetInformationServiceHelpers.ConfigureSelfServicePortalConfigFile(folder, logs, "web.config", "mmhost:8443", true, out message, new VcacLogger(folder, "test.log"), null), message);

            var config = XDocument.Load(Path.Combine(folder, "web.config")).Root;
            Assert.Equal("https://mmhost:8443/repository/", (string)config.Element("appSettings").Element("add").Attribute("value"));
            Assert.Equal("false", (string)config.Element("system.net").Element("settings").Element("servicePointManager").Attribute("checkCertificateName"));
            // Every listener's fileName must begin with the logs folder path, whatever its name.
            Assert.All(config.Element("loggingConfiguration").Element("listeners").Elements(), listener => Assert.StartsWith(logs, (string)listener.Attribute("fileName")));
        }

        [Fact]
        public void PortalWebConfigWithoutADebugListenerIsNotReportedAsUpdated()
        {
            // This file has only the "All Log File" listener.
            Write("web.config", new XElement("configuration",
                new XElement("appSettings", new XElement("add", new XAttribute("key", "repositoryAddress"), new XAttribute("value", "https://localhost/repository/"))),
                new XElement("loggingConfiguration", new XElement("listeners",
                    new XElement("add", new XAttribute("name", "All Log File"), new XAttribute("fileName", "old.log"))))));
            string message;

            // Without a "Debug Log File" listener the call returns false, and the message names
            // the missing listener.
            Assert.False(InternetInformationServiceHelpers.ConfigureSelfServicePortalConfigFile(folder, Path.Combine(folder, "Logs"), "web.config", "mmhost:8443", false, out message, new VcacLogger(folder, "test.log"), null));
            Assert.Contains("Debug Log File", message);
        }

        [Fact]
        public void RepositoryAssemblyIsFoundByItsFileName()
        {
            using (var repository = new RepositoryStandIn())
            {
                repository.Start();
                var metaModel = repository.GetServiceUri("MetaModel");
                var context = new RepositoryModelEntities(metaModel);
                // The lookup below goes by FileName; Id and FullyQualifiedName are only there to
                // make a complete record.
                context.AddToRepositoryAssemblies(new RepositoryAssembly { Id = 7, FileName = "WellaNor.ProfileModel.dll", FullyQualifiedName = "WellaNor.ProfileModel" });
                context.SaveChanges();

                Assert.True(ModelManagerDeploymentHelpers.IsRepositoryAssemblyInstalled(metaModel.ToString(), "WellaNor.ProfileModel.dll", @"DOMAIN\admin", "secret"));
                // A file name that merely starts the same way as an installed one is not a match.
                Assert.False(ModelManagerDeploymentHelpers.IsRepositoryAssemblyInstalled(metaModel.ToString(), "WellaNor.ProfileModel.Client.dll", @"DOMAIN\admin", "secret"));
            }
        }

        [Fact]
        public void SiteBoundThroughOneServerManagerIsOfferedByTheWizardHelper()
        {
            // The site is written with an empty bindings element.
            string file = Write("applicationHost.config", new XElement("configuration", new XElement("system.applicationHost",
                new XElement("sites", new XElement("site", new XAttribute("name", "Portal Site"), new XElement("bindings"))))));
            // The test depends on this variable to point both the helper and the ServerManager
            // below at the file just written. The finally block clears it so later tests do not
            // read it.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", file);
            try
            {
                // A site with no bindings is not offered.
                Assert.Empty(InternetInformationServiceHelpers.GetAvailableWebsites(true));
                using (var iis = new Microsoft.Web.Administration.ServerManager())
                {
                    // "*:8443:" means all addresses, port 8443 and no host name; the byte array is
                    // the certificate hash and "My" is the certificate store name.
                    iis.Sites["Portal Site"].Bindings.Add("*:8443:", new byte[] { 1, 2 }, "My");
                    iis.CommitChanges();
                }

                // Once the change is committed through a separate ServerManager, the helper sees
                // the binding and offers the site.
                Assert.Equal(new[] { "Portal Site" }, InternetInformationServiceHelpers.GetAvailableWebsites(true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
            }
        }

        [Fact]
        public void SerialNumberIsRefusedWithoutTheLicenceLibrary()
        {
            // A key in the usual five-group shape is still refused.
            Assert.False(LicensingHelpers.ValidateLicense("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE"));
        }

        /// <summary>
        /// Returns the full path so the caller can pass it straight to helpers that take a path.
        /// </summary>
        private string Write(string name, XElement root)
        {
            string path = Path.Combine(folder, name);
            root.Save(path);
            return path;
        }
    }
}
