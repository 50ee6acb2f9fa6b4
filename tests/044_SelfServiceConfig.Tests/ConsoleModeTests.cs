/*
 * Runs the configuration tool's entry point in process with console switches, then checks its exit
 * code and its effect on an IIS applicationHost file and the registry. The static constructor
 * gives Mono a fresh registry folder before any registry use. Each test writes its keys under a
 * test-only subtree and sets APPLICATIONHOST_CONFIG to a temporary file. A finally block removes
 * both, so later tests start from an empty state.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace SelfServiceConfig.Tests
{
    public class ConsoleModeTests
    {
        /// <summary>
        /// Runs once, before the first test of the class touches the registry.
        /// </summary>
        static ConsoleModeTests()
        {
            // Mono keeps HKLM in the folder this names; read once, before the first registry use.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "r044-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// /help exits 0. An unknown switch, two modes at once, /r without a feature or with the
        /// Website feature, and /s with a missing property file each exit 1.
        /// </summary>
        [Theory]
        [InlineData(0, "/help")]
        [InlineData(1, "/unknown")]
        [InlineData(1, "/s", "/r")]
        [InlineData(1, "/r")]
        [InlineData(1, "/r", "/f:Website")]
        [InlineData(1, "/s", "/p:no-such-property-file.xml")]
        public void ConsoleModeExitCodes(int exitCode, params string[] args)
        {
            Assert.Equal(exitCode, Run(args));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)] // the site is gone: nothing to take from it, the pool still goes
        public void RemovalTakesTheConfiguredPortalOutOfIis(bool siteKept)
        {
            // A unique applicationHost file per run, named through the environment variable below.
            string file = Path.Combine(Path.GetTempPath(), "iis044-" + Guid.NewGuid().ToString("N") + ".config");
            // The pool to remove, plus, when siteKept, a site with a root application and the
            // portal application.
            new XElement("configuration", new XElement("system.applicationHost",
                new XElement("applicationPools", new XElement("add", new XAttribute("name", "WellaNor.SelfService.Application.Pool"))),
                new XElement("sites", siteKept ? new XElement("site", new XAttribute("name", "Portal Site"),
                    new XElement("application", new XAttribute("path", "/")),
                    new XElement("application", new XAttribute("path", "/Self Service"))) : null))).Save(file);
            // Marks the portal as configured and names the site the removal works on.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WellaNor\SelfServicePortalTests\SelfService"))
            {
                key.SetValue("ConfiguredStatus", 1, RegistryValueKind.DWord);
                key.SetValue("WebsiteName", "Portal Site");
            }

            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", file);
            try
            {
                Assert.Equal(0, Run("/r", "/f:SelfService"));

                var host = XDocument.Load(file).Root.Element("system.applicationHost");
                Assert.Empty(host.Element("applicationPools").Elements());
                // With the site kept, only its root application remains; with no site, no
                // application is left.
                Assert.Equal(siteKept ? new[] { "/" } : new string[0], host.Descendants("application").Select(a => (string)a.Attribute("path")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
                // Deleting the whole test subtree also clears keys the tool may have added.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\WellaNor\SelfServicePortalTests");
                File.Delete(file);
            }
        }

        [Fact]
        public void ConfigurationWhoseDatabaseStepFailsEndsWithAFailureCode()
        {
            // An install root with the folder layout the configuration steps expect.
            string root = Path.Combine(Path.GetTempPath(), "portal044-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "ConfigTool", "Data"));
            // The same element is added to two documents below; LINQ to XML clones an element that
            // already has a parent, so each file gets its own copy.
            var repository = new XElement("appSettings", new XElement("add", new XAttribute("key", "repositoryAddress"), new XAttribute("value", "https://localhost/repository/")));
            new XElement("configuration", repository, new XElement("loggingConfiguration", new XElement("listeners",
                new[] { "Debug", "Error", "Warning", "Info", "Trace", "All" }.Select(n => new XElement("add", new XAttribute("name", n + " Log File"), new XAttribute("fileName", "old.log")))))).Save(Path.Combine(root, "Web.config"));
            new XElement("configuration", repository).Save(Path.Combine(root, "ConfigTool", "Data", "RepoUtil.exe.config"));
            string file = Path.Combine(root, "applicationHost.config");
            // A site with the portal application and an HTTPS binding on port 443, matching the
            // property file's website settings.
            new XElement("configuration", new XElement("system.applicationHost", new XElement("sites", new XElement("site", new XAttribute("name", "Portal Site"),
                new XElement("application", new XAttribute("path", "/vCAC")),
                new XElement("bindings", new XElement("binding", new XAttribute("protocol", "https"), new XAttribute("bindingInformation", "*:443:"))))))).Save(file);
            string properties = Path.Combine(root, "properties.xml");
            new XElement("vCACProperties", new XElement("website",
                new XElement("WebsiteName", "Portal Site"), new XElement("HttpsPort", "443"), new XElement("CertificateFriendlyName", ""), new XElement("SuppressCertificateMismatch", "False"),
                new XElement("ServiceUserName", @"DOMAIN\svc"), new XElement("ServiceUserPassword", "secret"),
                new XElement("DatabaseInfoInstance", "127.0.0.1,1"), new XElement("DatabaseInfoDatabaseName", "vcac"), new XElement("DatabaseInfoUseIntegratedSecurity", "True"),
                new XElement("DatabaseInfoUserName", ""), new XElement("DatabaseInfoPassword", ""),
                new XElement("VcacHostName", "mmhost:443"), new XElement("UserHostAdminName", @"DOMAIN\admin"), new XElement("UserHostAdminPassword", "secret"))).Save(properties);

            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WellaNor\SelfServicePortalTests\SelfService"))
            {
                key.SetValue("InstallRootPath", root);
                // ConfiguredStatus 0 marks the portal as not yet configured, so /s configures it.
                key.SetValue("ConfiguredStatus", 0, RegistryValueKind.DWord);
            }

            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\InetStp"))
            {
                // Records IIS major version 7 for the tool to read.
                key.SetValue("MajorVersion", 7, RegistryValueKind.DWord);
            }

            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", file);
            try
            {
                // The website steps succeed; no SQL server answers, so the database scripts cannot run.
                Assert.Equal(1, Run("/s", "/p:" + properties));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\WellaNor\SelfServicePortalTests");
                // The InetStp key sits outside the test subtree, so it is deleted separately.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\InetStp");
                Directory.Delete(root, true);
            }
        }

        private static int Run(params string[] args)
        {
            // Invokes the assembly's entry point by reflection, with the switches as its one
            // argument; the cast expects it to return an int exit code.
            return (int)typeof(SelfServiceMainForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }
    }
}
