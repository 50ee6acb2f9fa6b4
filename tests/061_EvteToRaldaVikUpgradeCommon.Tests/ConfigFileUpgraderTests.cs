/*
 * Checks ConfigFileUpgrader's merge of an installed configuration file into a newly shipped one.
 * Each test writes an old and a new config into a fresh folder, runs the upgrade into a third,
 * merged file and reads it back with XPath. The assertions show which values the old file keeps,
 * which sections the new file supplies, and which values are rewritten: endpoint paths, assembly
 * versions and a few added defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using EvteTo.RaldaVik.Upgrade.Common;
using Xunit;

public class ConfigFileUpgraderTests
{
    [Fact]
    public void AgentConfigKeepsItsSettingsAndTakesTheNewServiceModel()
    {
        string folder = CreateFolder();
        // The old agent file: service settings, an applicationSettings section, old bindings and
        // protected data, and a runtime assembly at version 6.2.
        string oldFile = Write(folder, "old.config",
            "<configuration><serviceConfiguration vrmUrl='https://ms01/VMPS2' agentName='xen1' />" +
            "<applicationSettings><x /></applicationSettings>" +
            "<system.serviceModel><bindings><old /></bindings><client><endpoint address='https://ms01/VMPS2' /></client></system.serviceModel>" +
            "<configProtectedData><old /></configProtectedData>" +
            "<runtime><assembly name='Agent, Version=6.2.0.0' /></runtime></configuration>");
        string newFile = Write(folder, "new.config",
            "<configuration><serviceConfiguration vrmUrl='' />" +
            "<system.serviceModel><bindings><new /></bindings><client><endpoint address='https://{server}/VMPS2Proxy' /></client></system.serviceModel>" +
            "<configProtectedData><new /></configProtectedData></configuration>");
        string merged = Path.Combine(folder, "agent.config");

        ConfigFileUpgrader.UpgradeAgentConfigFileToLatest(oldFile, newFile, merged, "Version=6.2.0.0", "Version=7.6.0.0");

        var doc = XDocument.Load(merged);
        var service = doc.XPathSelectElement("configuration/serviceConfiguration");
        Assert.Equal("https://ms01/VMPS2Proxy", (string)service.Attribute("vrmUrl"));
        Assert.Equal("xen1", (string)service.Attribute("agentName"));
        // Neither input has trustAllCertificates, yet the merge sets it to "false".
        Assert.Equal("false", (string)service.Attribute("trustAllCertificates"));
        Assert.NotNull(doc.XPathSelectElement("configuration/system.serviceModel/bindings/new"));
        Assert.NotNull(doc.XPathSelectElement("configuration/configProtectedData/new"));
        // applicationSettings exists only in the old file, and it is dropped.
        Assert.Null(doc.XPathSelectElement("configuration/applicationSettings"));
        Assert.Equal("Agent, Version=7.6.0.0", (string)doc.XPathSelectElement("configuration/runtime/assembly").Attribute("name"));
    }

    [Fact]
    public void ManagerServiceConfigKeepsItsHostAndValuesAndGainsNewSettings()
    {
        string folder = CreateFolder();
        // The old manager service file: a host of MS01.corp:443 in its endpoint, an
        // authorizationStore attribute, and old values for A and Db.
        string oldFile = Write(folder, "old.config",
            "<configuration><serviceConfiguration authorizationStore='msxml://x' other='1' />" +
            "<workflowTimeoutConfigurationSection />" +
            "<appSettings><add key='A' value='old' /></appSettings>" +
            "<connectionStrings><add name='Db' connectionString='old' /></connectionStrings>" +
            "<system.serviceModel><services><service><endpoint address='https://MS01.corp:443/VMPS' /></service></services>" +
            "<bindings /><behaviors /></system.serviceModel>" +
            "<loggingConfiguration><categorySources><add name='EvteTo.Cafe' old='1' /></categorySources></loggingConfiguration>" +
            "<system.net /></configuration>");
        string newFile = Write(folder, "new.config",
            "<configuration><appSettings><add key='A' value='new' /><add key='B' value='new' /></appSettings>" +
            "<connectionStrings><add name='Db' connectionString='new' /></connectionStrings>" +
            "<system.serviceModel><services><service><endpoint address='https://localhost/VMPS2' /></service></services>" +
            "<bindings><b /></bindings><behaviors><serviceBehaviors><behavior><serviceMetadata httpsGetUrl='https://localhost/VMPS2' /></behavior></serviceBehaviors></behaviors></system.serviceModel>" +
            "<loggingConfiguration><categorySources><add name='EvteTo.Cafe' new='1' /></categorySources></loggingConfiguration>" +
            "<system.net><new /></system.net></configuration>");
        string merged = Path.Combine(folder, "ms.config");

        ConfigFileUpgrader.UpgradeManagerServiceConfigFileToLatest(oldFile, newFile, merged);

        var doc = XDocument.Load(merged);
        // The endpoint keeps the old host and port and takes the new file's VMPS2 path.
        Assert.Equal("https://MS01.corp:443/VMPS2", (string)doc.XPathSelectElement("configuration/system.serviceModel/services/service/endpoint").Attribute("address"));
        // The metadata URL, localhost in the new file, gets the same host and port.
        Assert.Equal("https://MS01.corp:443/VMPS2", (string)doc.XPathSelectElement("//serviceMetadata").Attribute("httpsGetUrl"));
        // A keeps its old value and B is added from the new file, in the order A then B.
        Assert.Equal(new[] { "A=old", "B=new" }, doc.XPathSelectElements("configuration/appSettings/add").Select(a => a.Attribute("key").Value + "=" + a.Attribute("value").Value));
        Assert.Equal("old", (string)doc.XPathSelectElement("configuration/connectionStrings/add").Attribute("connectionString"));
        var service = doc.XPathSelectElement("configuration/serviceConfiguration");
        // authorizationStore is removed while the other attributes of the old serviceConfiguration
        // stay.
        Assert.Null(service.Attribute("authorizationStore"));
        Assert.Equal("1", (string)service.Attribute("other"));
        // InstallOSTimeout is in neither input; the merge adds "02:10:00".
        Assert.Equal("02:10:00", (string)doc.XPathSelectElement("configuration/workflowTimeoutConfigurationSection").Attribute("InstallOSTimeout"));
    }

    private static string CreateFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    private static string Write(string folder, string name, string content)
    {
        // Writes the content into the folder and returns the full path for the upgrader.
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, content);
        return path;
    }
}
