/*
 * Runs the installer's entry point in process with argument arrays and checks its exit code and
 * console text; exit code 0 means success and 1 failure throughout. Run redirects Console.Out to a
 * StringWriter for one call and always restores it. FreePort supplies a loopback port that was
 * free a moment earlier, for endpoints that must fail to connect. SelfSignedPem makes a PEM
 * certificate with its private key for the certificate command.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

/// <summary>
/// Runs RaldaVikInstaller.exe through its Main, with the commands-package.xml shipped beside it.
/// </summary>
public class InstallerCommandsTests
{
    [Fact]
    public void HelpListsTheCommandsAndTheirArgumentsFromTheMetadata()
    {
        var (code, output) = Run("help");
        Assert.Equal(0, code);
        Assert.Contains("install-db                Installs the RaldaVik database.", output);
        Assert.Contains("run-prereq", output);

        (code, output) = Run("help", "install-db");
        Assert.Equal(0, code);
        Assert.Contains("-d|--DatabaseName <value>", output);
        Assert.Contains("-vamit|--VamiThumbprint <value>", output);
        // A flag without a value: its help line ends right after the name.
        Assert.Contains("-vm|--ValidationMode" + Environment.NewLine, output);
    }

    [Fact]
    public void ParseErrorsAreListedAndTheCommandFails()
    {
        // Every problem is reported in one pass, the unknown argument and each missing required
        // one, before the closing failure line.
        var (code, output) = Run("install-db", "-s", "localhost", "-x");
        Assert.Equal(1, code);
        Assert.Contains("The argument '-x' is not part of the command 'install-db'.", output);
        Assert.Contains("The required argument 'DatabaseName' is missing.", output);
        Assert.Contains("The required argument 'VamiHost' is missing.", output);
        Assert.EndsWith("The command failed." + Environment.NewLine, output);
    }

    [Fact]
    public void InstallDatabaseStopsAtTheValidationOfTheGivenValues()
    {
        // Nothing listens on the port and the SQL host does not resolve; the registry check that
        // follows has nothing behind it on Linux.
        var (code, output) = Run("install-db", "-s", "sql.invalid", "-d", "vra", "-su", "sa", "-sp", "pw", "-vm",
            "-ip", Path.GetTempPath(), "-vamih", "localhost:" + FreePort(), "-vamit", "00");
        // Both the trust check of the given host and the SQL host lookup report, so validation
        // goes on past the first failure.
        Assert.Equal(1, code);
        Assert.Contains("The trust of 'https://localhost:", output);
        Assert.Contains("The host 'sql.invalid' was not found.", output);
        Assert.EndsWith("The command failed." + Environment.NewLine, output);
    }

    [Fact]
    public void InstallCertificateAddsThePemCertificateWithItsPrivateKeyToTheStoreAndRefusesAnotherKey()
    {
        // Mono keeps the CurrentUser stores under the config home: use a fresh one.
        string home = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
        // Applies to the whole test process, so the store opened later in this test also lives
        // under the fresh directory.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        var (pem, key, thumbprint) = SelfSignedPem();
        // Only the key of a second pair is kept, to pair the first certificate with a key that
        // does not match it.
        var (_, otherKey, _) = SelfSignedPem();

        var (code, output) = Run("install-certificate", "-c", pem, "-k", key, "-sn", "My", "-sl", "CurrentUser");
        var (mismatchCode, mismatchOutput) = Run("install-certificate", "-c", pem, "-k", otherKey, "-sn", "My", "-sl", "CurrentUser");

        // The captured output serves as the failure message.
        Assert.True(code == 0, output);
        Assert.Contains("The certificate with thumbprint '" + thumbprint + "' was added to the 'Personal' store.", output);
        var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        var found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
        Assert.Single(found);
        // The added certificate is removed so the store keeps nothing from this run.
        store.Remove(found[0]);
        store.Close();
        Assert.Equal(1, mismatchCode);
        Assert.Contains("The certificate private key is not paired with its public key.", mismatchOutput);
    }

    [Fact]
    public void RunPrerequisitesPrintsTheResultsOfTheComponentChecks()
    {
        var (code, output) = Run("run-prereq", "-c", "Database", "-vamih", "localhost:" + FreePort(), "-vamit", "00");

        // Memory and processors are checked here; MSDTC has nothing behind it off Windows.
        Assert.Equal(1, code);
        // Results come out as JSON objects carrying RuleName, RuleDescription and Status.
        Assert.Contains("{\"RuleName\":\"MemoryRequirement\"", output);
        Assert.Contains("{\"RuleName\":\"MSDTC\",\"RuleDescription\":\"Microsoft Distributed Transaction Coordinator Service\",\"Status\":\"Not OK\"", output);
    }

    private static (int, string) Run(params string[] args)
    {
        var previous = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // The assembly holding ParsingHelper is the installer executable; its entry point
            // takes the argument array and returns the exit code.
            int code = (int)typeof(ParsingHelper).Assembly.EntryPoint.Invoke(null, new object[] { args });
            return (code, output.ToString());
        }
        finally
        {
            Console.SetOut(previous);
        }
    }

    private static int FreePort()
    {
        // Port 0 lets the system choose a free port; it is read back and released, so it stays
        // free unless something else takes it in between.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static (string, string, string) SelfSignedPem()
    {
        var keys = new RsaKeyPairGenerator();
        keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 2048));
        var pair = keys.GenerateKeyPair();
        var generator = new X509V3CertificateGenerator();
        var name = new X509Name("CN=installer-test");
        generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
        generator.SetIssuerDN(name);
        generator.SetSubjectDN(name);
        // Valid from a day before to a day after now, so a small clock difference cannot make it
        // not yet valid.
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
        generator.SetPublicKey(pair.Public);
        var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private));

        var text = new StringWriter();
        new PemWriter(text).WriteObject(certificate);
        var key = new StringWriter();
        new PemWriter(key).WriteObject(pair.Private);
        // The thumbprint comes from X509Certificate2 over the DER bytes, the same form the store
        // search matches on.
        return (text.ToString(), key.ToString(), new X509Certificate2(certificate.GetEncoded()).Thumbprint);
    }
}
