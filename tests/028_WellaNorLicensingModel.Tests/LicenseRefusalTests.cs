/*
 * Checks that licences are refused through every public entry point. A well-formed licence whose
 * signature cannot verify makes all three entry points throw. XML that is not a licence at all is
 * turned away earlier, with false or an InvalidLicenseXml failure.
 */
using System;
using System.IO;
using System.Text;
using WellaNor.LicensingModel;
using Xunit;

public class LicenseRefusalTests
{
    // A well-formed licence with a made-up signature: no signing key exists, so it can never verify.
    private const string MadeUpLicense =
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        "<wellaNorLicense version=\"1.0\" xmlns=\"http://www.wellanor.com/schemas/2009/Licensing/\">" +
        "<product name=\"CDK\" version=\"1.0\" company=\"Test\"><feature>DeveloperEdition</feature></product>" +
        "<serialNumber>0001</serialNumber>" +
        "<signature>AAECAwQFBgcICQ==</signature>" +
        "</wellaNorLicense>";

    /// <summary>
    /// Writes the XML as UTF-8 to a new temp-folder file named by a dashless GUID, so tests never
    /// share a path, and returns that path; the caller deletes it.
    /// </summary>
    private static string Write(string xml)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(path, xml, Encoding.UTF8);
        return path;
    }

    [Fact]
    public void UnverifiableLicenceIsRefused()
    {
        string path = Write(MadeUpLicense);
        try
        {
            // No verifying key is embedded: the key lookup fails and the failure reaches the caller.
            Assert.Throws<ArgumentNullException>(() => LicenseHelpers.IsValid(path, "CDK", "1.0"));
            Assert.Throws<ArgumentNullException>(() => LicenseHelpers.IsLicensedFeature("DeveloperEdition", path, "CDK", "1.0"));

            var wrapper = new XmlLicenseWrapper("CDK", "1.0");
            using (Stream s = File.OpenRead(path))
                Assert.Throws<ArgumentNullException>(() => wrapper.Initialize(s));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void NonLicenceXmlIsInvalidBeforeSignature()
    {
        string path = Write("<other/>");
        try
        {
            // IsValid answers false here instead of throwing as it does for the unverifiable
            // licence, so the document's shape is checked before any key is looked up.
            Assert.False(LicenseHelpers.IsValid(path, "CDK", "1.0"));

            var wrapper = new XmlLicenseWrapper("CDK", "1.0");
            using (Stream s = File.OpenRead(path))
                Assert.Equal(XmlLicenseFailureReason.InvalidLicenseXml,
                             Assert.Throws<XmlLicenseException>(() => wrapper.Initialize(s)).FailureReason);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
