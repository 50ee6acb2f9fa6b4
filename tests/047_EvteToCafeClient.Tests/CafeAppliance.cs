using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using EvteTo.Appliance.StandIn;
using EvteTo.Cafe;
using EvteTo.Cafe.Client;
using WellaNor.Common;
using WellaNor.Common.Utils;
using WellaNor.Repository;
using WellaNor.Repository.CoreModel;
using WellaNor.Repository.StandIn;

namespace EvteTo.Cafe.Client.Tests
{
    /// <summary>
    /// The appliance (component registry, identity and its services, on its https face) and the repository, both
    /// stand-ins on run-time ports, with a solution user registered by Registration.RegisterSolutionUser and its
    /// registration in the repository's global properties, where CafeClientAbstractFactory reads it.
    /// </summary>
    public sealed class CafeAppliance : IDisposable
    {
        public const string Tenant = "vsphere.local";
        public const string Admin = "administrator";
        public const string Password = "vcac-Pa55";

        private readonly List<string> existingSolutionUsers;

        public CafeAppliance()
        {
            existingSolutionUsers = SolutionUserCertificates(StoreName.My).Concat(SolutionUserCertificates(StoreName.TrustedPeople)).Select(c => c.Thumbprint).ToList();
            ApplianceCertificate = Certificates.CreateSelfSignedCertificate("vcac-appliance-" + Guid.NewGuid(), TimeSpan.FromDays(1));
            Certificates.RemoveCertificate(ApplianceCertificate, StoreName.My, StoreLocation.LocalMachine);

            // Mono never calls the clients' own handler callbacks, so the stand-in's certificate is trusted process-wide.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == ApplianceCertificate.Thumbprint;
            Appliance = new ApplianceStandIn();
            Appliance.AddUser(Tenant, Admin, Password);
            Appliance.Start();
            var registryUri = Appliance.StartTls(ApplianceCertificate);

            Repository = new RepositoryStandIn(RepositoryPort);
            Repository.Start();

            Registration = new RegistrationData();
            Registration.SetComponentRegistryInfo(registryUri, Tenant);
            EvteTo.Cafe.Client.Registration.RegisterSolutionUser(Registration, Admin, Password, true, false);
            var core = ModelContextFactory.CreateModelContext<CoreModelEntities>();
            AddProperty(core, 1, "Installation.Cafe.ComponentRegistryUrl", registryUri.ToString(), false);
            AddProperty(core, 2, "Installation.Cafe.ComponentRegistryId", Registration.ComponentRegistryId.ToString(), false);
            AddProperty(core, 3, "Installation.Cafe.TenantId", Tenant, false);
            AddProperty(core, 4, "Installation.Cafe.SolutionUserCert", ScramblerHelpers.Scramble(Registration.SolutionUserCertificateAsString, true), true);
            core.SaveChanges();
        }

        /// <summary>The repository stand-in's port, taken when the module loads.</summary>
        private static int RepositoryPort;

        /// <summary>
        /// Mono reads the settings once and never again, and other test classes may read them first: so the
        /// repository address (on a free port) is written before any code of this module runs.
        /// </summary>
        [ModuleInitializer]
        internal static void WriteRepositoryAddress()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            RepositoryPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var file = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "repository.config");
            new XElement("appSettings", new XElement("add", new XAttribute("key", ModelContextFactory.RepositoryAddressAppSetting),
                new XAttribute("value", "http://127.0.0.1:" + RepositoryPort + "/repository/"))).Save(file);
        }

        public ApplianceStandIn Appliance { get; }

        public RepositoryStandIn Repository { get; }

        public X509Certificate2 ApplianceCertificate { get; }

        public RegistrationData Registration { get; }

        public void Dispose()
        {
            // The solution users' certificates the registration left in the machine stores.
            foreach (var store in new[] { StoreName.My, StoreName.TrustedPeople })
            {
                foreach (var certificate in SolutionUserCertificates(store).Where(c => !existingSolutionUsers.Contains(c.Thumbprint)))
                {
                    Certificates.RemoveCertificate(certificate, store, StoreLocation.LocalMachine);
                }
            }

            ServicePointManager.ServerCertificateValidationCallback = null;
            Appliance.Dispose();
            Repository.Dispose();
        }

        private static IEnumerable<X509Certificate2> SolutionUserCertificates(StoreName name)
        {
            var store = new X509Store(name, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                return store.Certificates.Cast<X509Certificate2>().Where(c => c.Subject.StartsWith("CN=raldavik.usr-", StringComparison.Ordinal)).ToList();
            }
            finally
            {
                store.Close();
            }
        }

        private static void AddProperty(CoreModelEntities core, int id, string name, string value, bool encrypted)
        {
            core.AddObject("GlobalPropertyItems", new GlobalPropertyItem { Id = id, Name = name, DisplayName = name, Value = value, IsEncrypted = encrypted, IsHidden = true });
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Lets the compiler run a method when the module loads (the attribute is not in .NET Framework 4.8).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
