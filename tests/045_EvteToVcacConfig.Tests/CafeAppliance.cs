/*
 * Shared xUnit class fixture that starts an appliance with one tenant user and an https endpoint
 * secured by a throwaway self-signed certificate. It also starts a repository and writes that
 * repository's address into repository.config. It then registers a solution user through the
 * command-line tool and saves that registration as four hidden global properties. The constructor
 * order matters: the certificate must exist before StartTls, the address file must exist before
 * the first model context is created, and the registration must complete before the properties
 * that quote its id and certificate. Dispose removes only the solution-user certificates whose
 * thumbprints were not in the stores at construction. It also clears the process-wide validation
 * callback and disposes both servers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using EvteTo.Appliance.StandIn;
using EvteTo.Cafe;
using WellaNor.Common;
using WellaNor.Common.Utils;
using WellaNor.Repository;
using WellaNor.Repository.CoreModel;
using WellaNor.Repository.StandIn;

/// <summary>
/// The appliance (component registry, identity and its services, on its https face) and the repository, both
/// stand-ins on run-time ports, with the solution user registered by RegisterSolutionUser and its registration in
/// the repository's global properties, as MoveRegistrationDataToDB leaves them.
/// </summary>
public sealed class CafeAppliance : IDisposable
{
    /// <summary>
    /// The credentials the appliance is given in the constructor. Tests pass the same values to
    /// commands through -t, -cu and -cp.
    /// </summary>
    public const string Tenant = "vsphere.local";
    public const string Admin = "administrator";
    public const string Password = "vcac-Pa55";

    public CafeAppliance()
    {
        // Records the thumbprints of solution-user certificates already present before anything
        // registers, so Dispose leaves those certificates in place.
        existingSolutionUsers = SolutionUserCertificates(StoreName.My).Concat(SolutionUserCertificates(StoreName.TrustedPeople)).Select(c => c.Thumbprint).ToList();
        // The GUID in the name keeps the certificate unique across runs, and its lifetime is one
        // day. Any copy in the machine's personal store is removed, so the certificate is used
        // only through this object.
        ApplianceCertificate = Certificates.CreateSelfSignedCertificate("vcac-appliance-" + Guid.NewGuid(), TimeSpan.FromDays(1));
        Certificates.RemoveCertificate(ApplianceCertificate, StoreName.My, StoreLocation.LocalMachine);

        // Mono never calls the clients' own handler callbacks, so the stand-in's certificate is trusted process-wide.
        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == ApplianceCertificate.Thumbprint;
        Appliance = new ApplianceStandIn();
        Appliance.AddUser(Tenant, Admin, Password);
        Appliance.Start();
        // StartTls returns the https address. This is the component registry URI that tests pass
        // to commands with -url.
        RegistryUri = Appliance.StartTls(ApplianceCertificate);

        Repository = new RepositoryStandIn();
        Repository.Start();
        // The address is written under the model factory's app-setting key, into a file beside
        // this domain's configuration file. The trailing slash in "repository/" makes it a
        // directory base, so relative URIs resolve beneath it.
        var file = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "repository.config");
        new XElement("appSettings", new XElement("add", new XAttribute("key", ModelContextFactory.RepositoryAddressAppSetting),
            new XAttribute("value", new Uri(Repository.BaseAddress, "repository/").ToString()))).Save(file);

        // A null password means the right one, so this registration is expected to succeed. Tests
        // compare later registrations against this one.
        Registration = RegisterSolutionUser(null);
        var core = ModelContextFactory.CreateModelContext<CoreModelEntities>();
        // The ids run from 1 to 4 and all four properties are hidden. Only the certificate is
        // stored scrambled and flagged as encrypted; tests read it back later through
        // GlobalPropertyHelper.
        AddProperty(core, 1, "Installation.Cafe.ComponentRegistryUrl", RegistryUri.ToString(), false);
        AddProperty(core, 2, "Installation.Cafe.ComponentRegistryId", Registration.ComponentRegistryId.ToString(), false);
        AddProperty(core, 3, "Installation.Cafe.TenantId", Tenant, false);
        AddProperty(core, 4, "Installation.Cafe.SolutionUserCert", ScramblerHelpers.Scramble(Registration.SolutionUserCertificateAsString, true), true);
        core.SaveChanges();
    }

    public ApplianceStandIn Appliance { get; }

    public RepositoryStandIn Repository { get; }

    public X509Certificate2 ApplianceCertificate { get; }

    public Uri RegistryUri { get; }

    public RegistrationData Registration { get; }

    /// <summary>Runs RegisterSolutionUser into a new registration file and reads it back; null password: the right one.</summary>
    public RegistrationData RegisterSolutionUser(string password)
    {
        // Each call writes to a new file, and the finally block deletes it whether the command
        // fails or succeeds.
        var file = Path.Combine(Path.GetTempPath(), "vcac-" + Guid.NewGuid() + ".xml");
        try
        {
            int code = VcacConfigTests.Run(out var output, "RegisterSolutionUser", "-url", RegistryUri.ToString(), "-t", Tenant, "-cu", Admin, "-cp", password ?? Password, "-f", file);
            // Any non-zero exit, such as a refused password, yields null rather than an exception.
            if (code != 0)
            {
                return null;
            }

            return RegistrationData.ReadRegistrationDataFromFile(file);
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Removes certificates first, then clears the callback, then disposes the appliance and the
    /// repository.
    /// </summary>
    public void Dispose()
    {
        // The solution users' certificates these runs left in the machine stores (also those of refused registrations).
        foreach (var store in new[] { StoreName.My, StoreName.TrustedPeople })
        {
            // Only certificates that were not in the construction-time snapshot are removed.
            foreach (var certificate in SolutionUserCertificates(store).Where(c => !existingSolutionUsers.Contains(c.Thumbprint)))
            {
                Certificates.RemoveCertificate(certificate, store, StoreLocation.LocalMachine);
            }
        }

        // The callback is process-wide. Clearing it stops later code in the process from trusting
        // servers by this certificate's thumbprint.
        ServicePointManager.ServerCertificateValidationCallback = null;
        Appliance.Dispose();
        Repository.Dispose();
    }

    private readonly List<string> existingSolutionUsers;

    /// <summary>
    /// Returns a list built before the store is closed, so callers can enumerate it afterwards.
    /// Subjects are matched ordinally against two prefixes.
    /// </summary>
    private static IEnumerable<X509Certificate2> SolutionUserCertificates(StoreName name)
    {
        var store = new X509Store(name, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);
        try
        {
            return store.Certificates.Cast<X509Certificate2>().Where(c => c.Subject.StartsWith("CN=raldavik.usr-", StringComparison.Ordinal) || c.Subject.StartsWith("CN=sso.usr-", StringComparison.Ordinal)).ToList();
        }
        finally
        {
            store.Close();
        }
    }

    private static void AddProperty(CoreModelEntities core, int id, string name, string value, bool encrypted)
    {
        // The item is only queued on the context. Nothing reaches the repository until the
        // constructor calls SaveChanges.
        core.AddObject("GlobalPropertyItems", new GlobalPropertyItem { Id = id, Name = name, DisplayName = name, Value = value, IsEncrypted = encrypted, IsHidden = true });
    }
}
