/*
 * Tests three custom actions of CDKInstallerCA. Two run directly against a Session built in the
 * test; the third runs through CustomActionHost.Program.Main, which takes an assembly path, an
 * action name and NAME=value properties and returns an exit code. Files go under the temp
 * directory with a fresh GUID in their names and are removed in finally.
 */
using System;
using System.IO;
using CDK.UnifiedInstaller.CustomAction;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

public class CDKInstallerCATests
{
    [Fact]
    public void MadeUpLicenceFileIsMarkedInvalid()
    {
        // The licence has the expected element shape but a made-up signature. The action still
        // returns Success and reports the problem through INVALID_CDK_LIC_FILE = "1" rather than
        // by failing.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic.xml");
        File.WriteAllText(path,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<wellaNorLicense version=\"1.0\" xmlns=\"http://www.wellanor.com/schemas/2009/Licensing/\">" +
            "<product name=\"WellaNor Workflow Designer\" version=\"0.0\" company=\"Test\"><feature>DeveloperEdition</feature></product>" +
            "<serialNumber>0001</serialNumber><signature>AAECAwQFBgcICQ==</signature></wellaNorLicense>");
        try
        {
            var session = new Session();
            session["CDK_LIC_FILE"] = " " + path + " ";

            Assert.Equal(ActionResult.Success, CDKInstallerCA.CheckCDKDeveloperLicFile(session));
            Assert.Equal("1", session["INVALID_CDK_LIC_FILE"]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void ScheduledCopyRunsAsTheDeferredActionWithItsData()
    {
        // This folder serves as INSTALLLOCATION. It is deleted recursively in finally, together
        // with the copied CDK.lic.xml.
        string folder = Path.Combine(Path.GetTempPath(), "ca001-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string licence = Path.Combine(folder, "given.lic.xml");
        File.WriteAllText(licence, "<wellaNorLicense/>");
        try
        {
            // CDK_LIC_FILE is padded with spaces on both sides, yet the copy below must find the
            // file, so the padding must not stop the licence being read.
            int exitCode = CustomActionHost.Program.Main(new[]
            {
                typeof(CDKInstallerCA).Assembly.Location, "SetupCopyDeveloperLicenseFileAction",
                "INSTALLLOCATION=" + folder, "CDK_LIC_FILE= " + licence + " "
            });

            Assert.Equal(0, exitCode);
            // The licence is written under the fixed name CDK.lic.xml in INSTALLLOCATION, whatever
            // the source file was called, and its content is unchanged.
            Assert.Equal("<wellaNorLicense/>", File.ReadAllText(Path.Combine(folder, "CDK.lic.xml")));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Each row gives CDKINSTALLMODE, CDK_PRODUCT_TYPE_SELECTION and the RuntimeLevel that
    /// VisualStudioAddin must end with after starting at 5. DesignCenter in the default mode gives
    /// 0; CDK gives 1.
    /// </summary>
    [Theory]
    [InlineData("", "DesignCenter", 0)]
    [InlineData("", "CDK", 1)]
    [InlineData("CDK", "DesignCenter", 1)] // the .Net DLL install mode forces the CDK product type
    public void VsAddinFeatureFollowsProductType(string installMode, string productType, int expectedLevel)
    {
        var session = new Session();
        // The Feature row must exist before the action runs, because the action's effect is read
        // back from this table.
        session.Database.Execute("INSERT INTO `Feature` (`Feature`, `RuntimeLevel`) VALUES ('VisualStudioAddin', 5)");
        session["CDKINSTALLMODE"] = installMode;
        session["CDK_PRODUCT_TYPE_SELECTION"] = productType;

        Assert.Equal(ActionResult.Success, CDKInstallerCA.DisableVsAddinFeature(session));
        Assert.Equal(expectedLevel, session.Database.ExecuteScalar("SELECT `RuntimeLevel` FROM `Feature` WHERE `Feature`='VisualStudioAddin'"));
    }
}
