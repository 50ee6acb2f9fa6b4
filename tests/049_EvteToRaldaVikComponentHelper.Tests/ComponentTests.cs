/*
 * Tests component classification, condition copying, install path helpers, product code lookup,
 * and the discovery of an agent through registry keys written by the test itself under HKLM.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using EvteTo.RaldaVik.ComponentHelper;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Reaches ComponentInfo's copying constructor through a subclass.
    /// </summary>
    private class Measured : ComponentInfo
    {
        public Measured(ComponentInfo component)
            : base(component)
        {
        }
    }

    [Fact]
    public void ThirdPartyComponentsAreToldApart()
    {
        Assert.True(ComponentTypes.LogInsight.IsThirdPartyComponent());
        Assert.True(ComponentTypes.LogInsightUpdater.IsThirdPartyComponent());
        Assert.False(ComponentTypes.ManagerService.IsThirdPartyComponent());
        // A flag value that combines a third-party type with any other type does not count as
        // third party.
        Assert.False((ComponentTypes.LogInsight | ComponentTypes.WAPI).IsThirdPartyComponent());

        var agent = new LogInsightComponent();
        Assert.True(agent.IsThirdPartyComponent());
        Assert.Equal("LogInsightAgentService", agent.ServiceName);
        Assert.False(new ComponentInfo("WAPI", ComponentTypes.WAPI, null, null, null).IsThirdPartyComponent());
    }

    [Fact]
    public void ConditionChangesAndTravelsWithCopies()
    {
        var component = new ComponentInfo("ManagerService", ComponentTypes.ManagerService, new Version(7, 0), @"C:\vcac", @"SOFTWARE\x");
        Assert.Equal(ComponentCondition.Normal, component.Condition);

        // The change from Normal to Installing reports true; the copy made next must carry the new
        // condition.
        Assert.True(component.ChangeCondition(ComponentCondition.Installing));
        var copy = new Measured(component);

        Assert.Equal(ComponentCondition.Installing, copy.Condition);
        Assert.Equal("ManagerService", copy.Name);
        Assert.Equal(ComponentTypes.ManagerService, copy.ComponentType);
        Assert.Equal(@"SOFTWARE\x", copy.RegistryKey);
    }

    [Fact]
    public void RootInstallPathIsTwoLevelsAboveTheBinary()
    {
        var sep = Path.DirectorySeparatorChar;
        var binary = string.Join(sep.ToString(), "C:", "Apps", "Agents", "Hv", "agent.exe");

        // Drops the file and the folder that holds it: C:\Apps\Agents\Hv\agent.exe gives
        // C:\Apps\Agents.
        Assert.Equal(string.Join(sep.ToString(), "C:", "Apps", "Agents"), Utility.GetRootInstallPath(binary));
        // A path with only two parts comes back unchanged.
        Assert.Equal("Hv" + sep + "agent.exe", Utility.GetRootInstallPath("Hv" + sep + "agent.exe"));
    }

    [Fact]
    public void ProductInstancesResolveToTheirInstallerProductCodes()
    {
        Assert.Equal("BFEF7961-D090-401E-B123-10D426AAD99E", Utility.GetProductInstance("DemInstanceId01"));
        Assert.Equal("64945B12-84BB-40BB-9864-20C45A4F73D0", Utility.GetProductInstance("VrmAgentInstanceId25"));
        // VrmAgentInstanceId26 has no product code and gives null.
        Assert.Null(Utility.GetProductInstance("VrmAgentInstanceId26"));
    }

    [Fact]
    public void AgentWithParametersAfterItsQuotedImagePathIsFoundWithItsVersion()
    {
        // The xunit assembly serves as a real binary file with version information.
        var binary = typeof(Assert).Assembly.Location;
        // A unique name keeps the test's keys from clashing with agents that are really installed.
        var name = "hv-" + Guid.NewGuid().ToString("N");
        var agentKey = Utility.AgentRootRegKey + @"\" + name;
        var serviceKey = Path.Combine(Utility.AgentServiceRegKey, "EvteTo vCloud Automation Center Agent - " + name);
        using (var key = Registry.LocalMachine.CreateSubKey(agentKey))
        {
            key.SetValue("Type", "HyperV");
            key.SetValue("Name", name);
        }

        using (var key = Registry.LocalMachine.CreateSubKey(serviceKey))
        {
            // The quoted image path is followed by a parameter, so the install directory must come
            // from the text inside the quotes.
            key.SetValue("ImagePath", "\"" + binary + "\" -service");
        }

        try
        {
            var agent = Utility.GetInstalledComponents(ComponentTypes.Agent).Single(c => c.Name == name);
            Assert.Equal(Path.GetDirectoryName(binary), agent.InstallDirectory);
            Assert.Equal(Utility.GetVersionFromFile(binary), agent.Version);
            Assert.NotNull(agent.Version);
        }
        finally
        {
            // Removes both test keys even when an assertion fails; writing under HKLM needs
            // administrator rights.
            Registry.LocalMachine.DeleteSubKeyTree(agentKey);
            Registry.LocalMachine.DeleteSubKeyTree(serviceKey);
        }
    }
}
