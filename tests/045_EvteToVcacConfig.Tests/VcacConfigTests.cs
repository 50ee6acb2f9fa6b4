using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using EvteTo.VcacConfig;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using WellaNor.Common.Utils;
using Xunit;

// One class: the tests capture the console, so they must not run side by side.
public class VcacConfigTests
{
    private static int Run(out string output, params string[] args)
    {
        var previous = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            return Program.Main(args);
        }
        finally
        {
            Console.SetOut(previous);
            output = writer.ToString();
        }
    }

    [Fact]
    public void HelpListsTheCommands()
    {
        Assert.Equal(0, Run(out var output));
        Assert.Contains("RegisterSolutionUser ", output);
        Assert.Contains("SynchronizeDatabases ", output);
        Assert.Contains("UpgradeBugFixes ", output);
    }

    [Fact]
    public void MissingRequiredArgumentIsAParseError()
    {
        Assert.Equal(1, Run(out var output, "RegisterEndpoint", "-e", "wapi"));
        Assert.Contains("Error parsing arguments.", output);
        Assert.Contains("'endpointAddress' is missing", output);
        Assert.EndsWith("Command failed." + Environment.NewLine, output);
    }

    [Fact]
    public void RegisterEndpointRefusesAnUnknownEndpointBeforeContactingTheRegistry()
    {
        // "ssl" is known to RemoveEndpoint only.
        Assert.Equal(1, Run(out var output, "RegisterEndpoint", "-ea", "https://localhost/", "-e", "ssl"));
        Assert.Contains("wapi, ui, repo, status", output);
        Assert.Contains("Invalid endpoint specifier \"ssl\".", output);
    }

    [Fact]
    public void SynchronizeDatabasesRejectsUnknownTypesAndIdsThatAreNoGuids()
    {
        Assert.Equal(1, Run(out var output, "SynchronizeDatabases", "-dst", "Reservation,Machines"));
        Assert.Contains("Cannot set the argument to \"Machines\".", output);

        Assert.Equal(1, Run(out output, "SynchronizeDatabases", "-dst", "Reservation", "-dsi", "42"));
        Assert.Contains("Cannot set the argument to \"42\".", output);
    }

    [Fact]
    public void NotificationScenariosFileIsCheckedAgainstTheEmbeddedSchema()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        File.WriteAllText(file,
            "<notificationScenariosConfig xmlns=\"http://www.evteto.com/schemas/2013/NotificationScenariosConfig/\">" +
            "<notificationScenario name=\"n\" enabled=\"true\" /></notificationScenariosConfig>");
        try
        {
            Assert.Equal(1, Run(out var output, "RegisterNotificationScenarios", "-c", file));
            Assert.Contains("'id'", output);

            // The shipped file passes the schema and is read; the command then needs the server.
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NotificationScenarios", "NotificationScenariosConfig.xml");
            Assert.True(File.Exists(shipped));
            Assert.Equal(1, Run(out output, "RegisterNotificationScenarios", "-c", shipped));
            Assert.DoesNotContain("attribute", output);
            Assert.DoesNotContain("element", output);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void RemoveSolutionUserCertFromStoreRemovesTheRegisteredUsersCertificate()
    {
        var userId = Guid.NewGuid();
        var certificate = CreateCertificate("raldavik.usr-" + userId);
        var other = CreateCertificate("raldavik.usr-" + Guid.NewGuid());
        var file = Path.GetTempFileName();
        File.WriteAllText(file, SerializeUtils.SerializeEntity(new Dictionary<string, string> { { "SolutionUserGUID", userId.ToString() } }));
        var store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadWrite);
        store.Add(certificate);
        store.Add(other);
        store.Close();
        try
        {
            Assert.Equal(0, Run(out var output, "RemoveSolutionUserCertFromStore", "-f", file));
            store.Open(OpenFlags.ReadOnly);
            Assert.Empty(store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false));
            Assert.Single(store.Certificates.Find(X509FindType.FindByThumbprint, other.Thumbprint, false));
            store.Close();
        }
        finally
        {
            store.Open(OpenFlags.ReadWrite);
            store.Remove(certificate);
            store.Remove(other);
            store.Close();
            File.Delete(file);
        }
    }

    private static X509Certificate2 CreateCertificate(string commonName)
    {
        var keys = new RsaKeyPairGenerator();
        keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
        var pair = keys.GenerateKeyPair();
        var name = new X509Name("CN=" + commonName);
        var generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
        generator.SetIssuerDN(name);
        generator.SetSubjectDN(name);
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
        generator.SetPublicKey(pair.Public);
        return new X509Certificate2(generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private)).GetEncoded());
    }
}
