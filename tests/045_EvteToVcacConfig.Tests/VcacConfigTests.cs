/*
 * Runs the command-line program in-process by calling its Main with argument arrays, then checks
 * the exit code, the console text and the state the command leaves behind. That state lives in the
 * shared CafeAppliance fixture, the local machine certificate stores, temporary files and the
 * management model database. Run swaps Console.Out for a StringWriter around each call and
 * restores it afterwards, so the captured text is only reliable while nothing else writes to the
 * console at the same time. Two tests need a separate application domain, so they start the
 * program's assembly through ExecuteAssembly instead of Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using EvteTo.Cafe;
using EvteTo.Cafe.AuthenticationTypes;
using EvteTo.VcacConfig;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using WellaNor.Common;
using WellaNor.Common.Utils;
using GlobalProfile = WellaNor.ManagementModel.GlobalProfile;
using GlobalProfileProperty = WellaNor.ManagementModel.GlobalProfileProperty;
using ManagementModelEntities = WellaNor.ManagementModel.ManagementModelEntities;
using MM = WellaNor.ManagementModel;
using Newtonsoft.Json.Linq;
using WellaNor.Repository;
using WellaNor.Repository.Core;
using Xunit;

// One class: the tests capture the console, so they must not run side by side.
public class VcacConfigTests : IClassFixture<CafeAppliance>
{
    /// <summary>
    /// xUnit builds one fixture for the class and passes the same instance to every test's
    /// constructor, so endpoints, services, plugins and recorded requests pile up across tests;
    /// most assertions therefore look for a matching entry rather than an exact collection.
    /// </summary>
    private readonly CafeAppliance cafe;

    public VcacConfigTests(CafeAppliance cafe)
    {
        this.cafe = cafe;
    }

    /// <summary>Runs a command that must succeed; its output is the failure message otherwise.</summary>
    private static string Ok(params string[] args)
    {
        // The captured console text is the assertion message, so a failing command reports its own
        // error output in the test result.
        Assert.True(Run(out var output, args) == 0, output);
        return output;
    }

    /// <summary>
    /// Returns Main's exit code and hands back everything Main wrote to the console; output is
    /// assigned in finally, so the console is restored even when Main throws.
    /// </summary>
    internal static int Run(out string output, params string[] args)
    {
        // The old writer is kept so the console goes back to it even when Main throws; without
        // that, later output would land in a dead StringWriter.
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
        // With no arguments the program prints help and exits with 0; the trailing space in each
        // name stops a longer command that starts with the same text from satisfying the check.
        Assert.Equal(0, Run(out var output));
        Assert.Contains("RegisterSolutionUser ", output);
        Assert.Contains("SynchronizeDatabases ", output);
        Assert.Contains("UpgradeBugFixes ", output);
    }

    [Fact]
    public void MissingRequiredArgumentIsAParseError()
    {
        // "-e" alone leaves out the required address, so parsing fails with exit code 1, and
        // "Command failed." must be the very last line of output.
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
        // The error lists the specifiers RegisterEndpoint accepts, which is how the test shows it
        // refused "ssl" before any registry call.
        Assert.Contains("wapi, ui, repo, status", output);
        Assert.Contains("Invalid endpoint specifier \"ssl\".", output);
    }

    [Fact]
    public void SynchronizeDatabasesRejectsUnknownTypesAndIdsThatAreNoGuids()
    {
        // One bad entry in the comma-separated type list makes the whole -dst argument fail to
        // parse.
        Assert.Equal(1, Run(out var output, "SynchronizeDatabases", "-dst", "Reservation,Machines"));
        Assert.Contains("Cannot set the argument to \"Machines\".", output);

        // -dsi must be a Guid, so "42" is rejected at parse time with the same message form.
        Assert.Equal(1, Run(out output, "SynchronizeDatabases", "-dst", "Reservation", "-dsi", "42"));
        Assert.Contains("Cannot set the argument to \"42\".", output);
    }

    [Fact]
    public void NotificationScenariosFileIsCheckedAgainstTheEmbeddedSchema()
    {
        // A unique file name under the temp folder, deleted in finally.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        // The scenario element has no id attribute, which the schema check reports by naming 'id'.
        File.WriteAllText(file,
            "<notificationScenariosConfig xmlns=\"http://www.evteto.com/schemas/2013/NotificationScenariosConfig/\">" +
            "<notificationScenario name=\"n\" enabled=\"true\" /></notificationScenariosConfig>");
        try
        {
            Assert.Equal(1, Run(out var output, "RegisterNotificationScenarios", "-c", file));
            Assert.Contains("'id'", output);
            // A failed validation registers nothing, so the fixture's scenario collection stays
            // empty.
            Assert.Empty(cafe.Appliance.NotificationScenarios);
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
        // The common name carries the user's Guid after the prefix; the second certificate has a
        // different Guid and must survive the command.
        var certificate = CreateCertificate("raldavik.usr-" + userId);
        var other = CreateCertificate("raldavik.usr-" + Guid.NewGuid());
        var file = Path.GetTempFileName();
        // The -f file holds a serialized dictionary whose SolutionUserGUID entry tells the command
        // which user's certificate to remove.
        File.WriteAllText(file, SerializeUtils.SerializeEntity(new Dictionary<string, string> { { "SolutionUserGUID", userId.ToString() } }));
        // Writing to the local machine TrustedPeople store needs the rights to change that store.
        var store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadWrite);
        store.Add(certificate);
        store.Add(other);
        store.Close();
        try
        {
            Ok("RemoveSolutionUserCertFromStore", "-f", file);
            store.Open(OpenFlags.ReadOnly);
            // validOnly is false because these self-signed certificates would not pass chain
            // validation and would otherwise never be found.
            Assert.Empty(store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false));
            Assert.Single(store.Certificates.Find(X509FindType.FindByThumbprint, other.Thumbprint, false));
            store.Close();
        }
        finally
        {
            // The store is reopened for writing so both certificates are removed again whether or
            // not the command already took one.
            store.Open(OpenFlags.ReadWrite);
            store.Remove(certificate);
            store.Remove(other);
            store.Close();
            File.Delete(file);
        }
    }

    [Fact]
    public void EndpointsAreRegisteredForTheSolutionsServiceAndRemoved()
    {
        // A Uri built relative to the registry address, so the endpoint's server presents the
        // appliance certificate.
        var address = new Uri(cafe.RegistryUri, "vcac").ToString();
        Ok("RegisterEndpoint", "-ea", address, "-e", "ui");

        // Single fails on zero or on several ui endpoints, so this also checks that registering
        // did not add a duplicate.
        var endpoint = Assert.Single(cafe.Appliance.Endpoints, e => (string)e["endPointType"]["typeId"] == "com.evteto.csp.raldavik.ui");
        // The endpoint belongs to the service registered for this solution in the fixture.
        Assert.Equal(cafe.Registration.ComponentRegistryId.ToString(), (string)endpoint["serviceInfoId"]);
        Assert.Equal(address, (string)endpoint["url"]);
        // No thumbprint given: the certificate is the one the endpoint's server presents.
        Assert.Equal(Convert.ToBase64String(cafe.ApplianceCertificate.RawData), (string)Assert.Single(endpoint["sslTrust"]));

        // RemoveEndpoint takes only the specifier, not the address.
        Ok("RemoveEndpoint", "-e", "ui");
        Assert.DoesNotContain(cafe.Appliance.Endpoints, e => (string)e["endPointType"]["typeId"] == "com.evteto.csp.raldavik.ui");

        var file = Path.Combine(Path.GetTempPath(), "vcac-" + Guid.NewGuid() + ".xml");
        try
        {
            // The command fetches the certificates the registry address presents and writes them
            // to the file, where the appliance thumbprint must appear.
            Ok("GetServerCertificates", "-url", cafe.RegistryUri.ToString(), "-f", file);
            Assert.Contains(cafe.ApplianceCertificate.Thumbprint, File.ReadAllText(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void RegisterEndpointWithAnUnknownThumbprintFailsWithoutRegistering()
    {
        // "00FF" matches no certificate the server presents, so the command exits with 1 and the
        // ui endpoint must not exist afterwards.
        Assert.Equal(1, Run(out _, "RegisterEndpoint", "-ea", new Uri(cafe.RegistryUri, "vcac").ToString(), "-e", "ui", "-ect", "00FF"));
        Assert.DoesNotContain(cafe.Appliance.Endpoints, e => (string)e["endPointType"]["typeId"] == "com.evteto.csp.raldavik.ui");
    }

    [Fact]
    public void GetServerCertificatesWithoutAFileSucceeds()
    {
        // Without -f the certificate details go to the console, where the appliance subject must
        // appear.
        var output = Ok("GetServerCertificates", "-url", cafe.RegistryUri.ToString());
        Assert.Contains(cafe.ApplianceCertificate.Subject, output);
    }

    [Fact]
    public void PluginsAreRegisteredWithTheirMetadata()
    {
        var file = Path.GetTempFileName();
        // The same metadata file, with its {UIEndpointTypeID} placeholder, is given to both plugin
        // commands.
        File.WriteAllText(file, "{\"view\":\"{UIEndpointTypeID}/forms\"}");
        try
        {
            Ok("RegisterUIPlugin", "-f", file);
            Ok("RegisterUIFormsPlugin", "-f", file);
        }
        finally
        {
            File.Delete(file);
        }

        var plugins = cafe.Appliance.Plugins;
        // One plugin's metadata has the placeholder replaced by the ui endpoint type id, while the
        // other keeps the text exactly as written.
        Assert.Equal("{\"view\":\"com.evteto.csp.raldavik.ui/forms\"}", (string)plugins["com.evteto.csp.components.raldavik-proxy-provider"]["metadata"]);
        Assert.Equal("{\"view\":\"{UIEndpointTypeID}/forms\"}", (string)plugins["com.evteto.csp.components.raldavik-ui.forms"]["metadata"]);
    }

    [Fact]
    public void HttpsBindingIsAddedToTheSiteWithACertificateForTheAddress()
    {
        var ip = "127.45." + new Random().Next(1, 255) + "." + new Random().Next(1, 255);
        var file = Path.GetTempFileName();
        // A minimal site configuration: the site "portal" with only an http binding on port 80.
        File.WriteAllText(file, "<configuration><system.applicationHost><sites><site name=\"portal\" id=\"1\"><bindings>" +
            "<binding protocol=\"http\" bindingInformation=\"*:80:\" /></bindings></site></sites></system.applicationHost></configuration>");
        // The test relies on the program reading the site configuration from the path in
        // APPLICATIONHOST_CONFIG, so it edits this temp file.
        Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", file);
        try
        {
            Ok("SetHttpsBinding", "-web", "portal", "-ip", ip);
            // Exactly one certificate issued for the address must be in TrustedPeople.
            var certificate = Assert.Single(Certificates.GetCertificates(ip, StoreName.TrustedPeople, StoreLocation.LocalMachine).Cast<X509Certificate2>());
            // The new binding is the one on port 443, and its certificateHash must equal that
            // certificate's thumbprint.
            var binding = System.Xml.Linq.XDocument.Load(file).Descendants("binding").Single(b => (string)b.Attribute("bindingInformation") == "*:443:");
            Assert.Equal(certificate.Thumbprint, (string)binding.Attribute("certificateHash"));
        }
        finally
        {
            // The variable is cleared so later commands in the same process read the default
            // configuration again.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
            File.Delete(file);
            // Cleanup removes certificates for the address from both My and TrustedPeople.
            Certificates.RemoveCertificates(ip, StoreName.My, StoreLocation.LocalMachine);
            Certificates.RemoveCertificates(ip, StoreName.TrustedPeople, StoreLocation.LocalMachine);
        }
    }

    [Fact]
    public void SolutionUsersAreRegisteredOldServicesDeletedAndTheCertificateRenewed()
    {
        // A wrong password makes the fixture's registration return null.
        Assert.Null(cafe.RegisterSolutionUser("wrong password"));
        // A second registration whose service must show up next to the fixture's own.
        var second = cafe.RegisterSolutionUser(null);
        Assert.Contains(cafe.Appliance.Services, s => (string)s["id"] == second.ComponentRegistryId.ToString());
        Assert.Equal("com.evteto.csp.raldavik.blueprint.service", (string)cafe.Appliance.Services[0]["serviceType"]["serviceTypeId"]);

        // DeleteOldServices leaves only the service of the fixture's current registration, so the
        // one just added is gone.
        Ok("DeleteOldServices");
        Assert.Equal(cafe.Registration.ComponentRegistryId.ToString(), (string)Assert.Single(cafe.Appliance.Services)["id"]);

        var clients = Path.Combine(Path.GetTempPath(), "vcac-" + Guid.NewGuid() + ".xml");
        // -updc: a client certificate an earlier run left in the store is replaced, not reused.
        Ok("RegisterSolutionClients", "-url", cafe.RegistryUri.ToString(), "-t", CafeAppliance.Tenant, "-cu", CafeAppliance.Admin, "-cp", CafeAppliance.Password, "-f", clients, "-updc");
        File.Delete(clients);
        // Registering the clients adds a service whose owner id starts with "sso.usr-".
        Assert.Contains(cafe.Appliance.Services, s => ((string)s["ownerId"]).StartsWith("sso.usr-", StringComparison.Ordinal));

        // The stored solution user certificate is read before and after to prove it was replaced.
        var before = GlobalPropertyHelper.GetValue("Installation.Cafe.SolutionUserCert");
        Ok("UpdateSolutionUserCertificate", "-v");
        Assert.NotEqual(before, GlobalPropertyHelper.GetValue("Installation.Cafe.SolutionUserCert"));
        // The renewal must have sent a PUT to the tenants' solutions path that the appliance
        // answered with 204.
        Assert.Contains(cafe.Appliance.Requests, r => r.Method == "PUT" && r.PathAndQuery.EndsWith("/tenants/solutions") && r.Status == 204);
    }

    [Fact]
    public void CatalogTypesAndNotificationScenariosAreRegistered()
    {
        // Both the synchronous and the asynchronous command are run; only the asynchronous one's
        // output is checked.
        Ok("RegisterCatalogTypes");
        var output = Ok("RegisterCatalogTypesAsync");
        Assert.Contains("Registered the catalog types of raldavik-service", output);

        // The scenarios file shipped next to the test binaries, which must pass the schema check.
        var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NotificationScenarios", "NotificationScenariosConfig.xml");
        Ok("RegisterNotificationScenarios", "-c", shipped);
        // Scenarios are keyed by their id; the one checked must carry its name and service type.
        var scenario = cafe.Appliance.NotificationScenarios["Alerts.HostReservationAlert"];
        Assert.Equal("Reservation alert", (string)scenario["name"]);
        Assert.Equal("com.evteto.csp.raldavik.blueprint.service", (string)scenario["serviceTypeId"]);
    }

    [Fact]
    public void UpgradesCallTheProxyProviderForWhatIsNotMigratedYet()
    {
        // Two profiles are seeded; only the first gets the migration marker property linked to it.
        var management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
        var migrated = new GlobalProfile { GlobalProfileID = Guid.NewGuid(), ProfileName = "vcac-migrated" };
        var pending = new GlobalProfile { GlobalProfileID = Guid.NewGuid(), ProfileName = "vcac-pending" };
        management.AddToGlobalProfiles(migrated);
        management.AddToGlobalProfiles(pending);
        var marker = new GlobalProfileProperty { PropertyName = "Evteto.Blueprint.Migrated", PropertyValue = string.Empty };
        management.AddToGlobalProfileProperties(marker);
        management.SetLink(marker, "GlobalProfile", migrated);
        management.SaveChanges();

        // Running the upgrade twice and seeing a single call for the pending profile shows the
        // marked profile is skipped and the pending one counts as migrated after the first run.
        Ok("UpgradeBuildProfiles");
        Ok("UpgradeBuildProfiles");
        var calls = cafe.Appliance.Requests.Where(r => r.PathAndQuery.Contains("/upgrade/buildProfile/")).ToList();
        Assert.EndsWith("/upgrade/buildProfile/" + pending.GlobalProfileID, Assert.Single(calls).PathAndQuery);

        Ok("UpgradeAdministrators");
        Assert.Contains(cafe.Appliance.Requests, r => r.Method == "POST" && r.PathAndQuery.EndsWith("/upgrade/administrators") && r.Status == 201);

        // The bug fixes take one permission each from the support and shared-access role extensions.
        cafe.Appliance.AddRoleExtension("COM_EVTETO_RALDAVIK_VRM_SUPPORT", "COM_EVTETO_RALDAVIK_MANAGE_ANY_GROUP_VIRTUAL_MACHINE", "COM_EVTETO_RALDAVIK_READ");
        cafe.Appliance.AddRoleExtension("COM_EVTETO_RALDAVIK_VRM_CONSUMER_WITH_SHARED_ACCESS", "COM_EVTETO_RALDAVIK_EDIT_STORAGE_RESERVATION_POLICIES_AT_REQUEST_TIME");
        Ok("UpgradeBugFixes");
        var extensions = cafe.Appliance.RoleExtensions;
        // After the bug fixes the support extension keeps only its read permission, and the
        // shared-access extension has none left.
        Assert.Equal("COM_EVTETO_RALDAVIK_READ", (string)Assert.Single(extensions["COM_EVTETO_RALDAVIK_VRM_SUPPORT"]["assignedPermissions"])["id"]);
        Assert.Empty(extensions["COM_EVTETO_RALDAVIK_VRM_CONSUMER_WITH_SHARED_ACCESS"]["assignedPermissions"]);
    }

    [Fact]
    public void SynchronizeDatabasesCreatesEachGroupsSubtenantOnce()
    {
        var management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
        // Two new groups of type 0 in the fixture's tenant, saved before the sync.
        var groups = new[] { "vcac-dev", "vcac-test" }.Select(n => new MM.ProvisioningGroup { GroupID = Guid.NewGuid(), GroupName = n, TenantID = CafeAppliance.Tenant, GroupType = 0 }).ToList();
        groups.ForEach(management.AddToProvisioningGroups);
        management.SaveChanges();

        // Running the sync twice must create each group's subtenant exactly once: each group id
        // appears in the body of one POST to the subtenants path.
        Ok("SynchronizeDatabases", "-dst", "ProvisioningGroup");
        Ok("SynchronizeDatabases", "-dst", "ProvisioningGroup");
        var created = cafe.Appliance.Requests.Where(r => r.Method == "POST" && r.PathAndQuery.EndsWith("/subtenants")).ToList();
        Assert.All(groups, g => Assert.Single(created, r => r.Body.Contains(g.GroupID.ToString())));
    }

    [Fact]
    public void SynchronizeDatabasesMakesASubtenantWithAKnownMachinePrefixAGroupWithThatPrefix()
    {
        var management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
        // A machine prefix saved first, so the subtenant below can point at its id.
        var prefix = new MM.HostNamePrefix { HostnamePrefixID = Guid.NewGuid(), MachinePrefix = "vcac-", NextMachineNo = 1 };
        management.AddToHostNamePrefixes(prefix);
        management.SaveChanges();
        // The subtenant's extension data names the prefix by its id; it is created directly
        // through the authentication client, not by the program.
        var subtenant = new Subtenant { Id = Guid.NewGuid(), Name = "vcac-prefixed", ExtensionData = new LiteralMap(new List<Literal> { Literal.Build("raldavik-machine-prefix", prefix.HostnamePrefixID.ToString()) }) };
        using (var authentication = CafeClientAbstractFactory.ClientFactory.Create<AuthenticationClient>())
        {
            authentication.CreateSubtenant(CafeAppliance.Tenant, subtenant).Wait();
        }

        Ok("SynchronizeDatabases", "-dst", "ProvisioningGroup");
        // The sync creates a group whose id is the subtenant's id; Expand loads the linked prefix
        // so its id can be compared.
        var groups = ModelContextFactory.CreateModelContext<ManagementModelEntities>().ProvisioningGroups.Expand(g => g.HostNamePrefix).Where(g => g.GroupID == subtenant.Id.Value).ToList();
        Assert.Equal(prefix.HostnamePrefixID, Assert.Single(groups).HostNamePrefix.HostnamePrefixID);
    }

    [Fact]
    public void SynchronizeDatabasesFailsWhenTheReservationPolicySyncTimesOut()
    {
        // A reservation service that takes the connection and never answers.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 picks a free port; the listener is started but never accepts, so a request is
        // never answered.
        silent.Start();
        var registry = CafeClientAbstractFactory.ClientFactory.GetSolutionClientAsync().Result;
        const string reservationService = "com.evteto.vcac.core.cafe.reservation.api";
        // This solution's reservation service endpoint is pointed at the silent listener.
        registry.UpdateOrCreateEndpointForService(cafe.Registration.ComponentRegistryId, reservationService,
            new Uri("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/reservation-service/api/"), "REST", null, null).Wait();
        try
        {
            // With -dstm 1 the reservation policy sync gives up, exits with 1 and reports the
            // timeout.
            Assert.Equal(1, Run(out var output, "SynchronizeDatabases", "-dst", "ReservationPolicy", "-dstm", "1"));
            Assert.Contains("Reservation policy sync timed out.", output);
        }
        finally
        {
            // The endpoint is deleted again so later tests do not reach the stopped listener.
            registry.DeleteEndpoint(cafe.Registration.ComponentRegistryId, reservationService).Wait();
            silent.Stop();
        }
    }

    [Fact]
    public void MachineBlueprintsAreUpgradedAndMachinesFixedFromTheBlueprintDocuments()
    {
        var management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
        var template = new MM.VirtualMachineTemplate { VirtualMachineTemplateID = Guid.NewGuid(), VirtualMachineTemplateName = "vcac-web", TenantID = CafeAppliance.Tenant };
        var group = new MM.ProvisioningGroup { GroupID = Guid.NewGuid(), GroupName = "vcac-fix", TenantID = CafeAppliance.Tenant };
        var reservation = new MM.HostReservation { HostReservationID = Guid.NewGuid(), HostReservationName = "vcac-fix" };
        management.AddToVirtualMachineTemplates(template);
        management.AddToProvisioningGroups(group);
        management.AddToHostReservations(reservation);
        management.SetLink(reservation, "ProvisioningGroup", group);
        // Four managed machines, all on the reservation that belongs to the new group.
        var machines = Enumerable.Range(0, 4).Select(i => new MM.VirtualMachine { VirtualMachineID = Guid.NewGuid(), VirtualMachineName = "vcac-vm" + i, IsManaged = true }).ToList();
        foreach (var machine in machines)
        {
            management.AddToVirtualMachines(machine);
            management.SetLink(machine, "HostReservation", reservation);
        }

        // machines[1] is the child of machines[0]; this link is checked after the fix.
        management.SetLink(machines[1], "ParentVirtualMachine", machines[0]);

        // Two machines of the old blueprint, upgraded one batch each; two made from blueprint documents (component "db").
        foreach (var machine in machines.Take(2))
        {
            machine.VirtualMachineTemplateID = template.VirtualMachineTemplateID;
            management.SetLink(machine, "VirtualMachineTemplate", template);
        }

        foreach (var machine in machines.Skip(2))
        {
            // Each document's id is the machine name, and the machine's blueprint id property
            // points at it.
            cafe.Appliance.AddBlueprintDocument(new JObject { ["id"] = machine.VirtualMachineName, ["name"] = "doc-" + machine.VirtualMachineName, ["tenant_id"] = CafeAppliance.Tenant, ["publishStatus"] = "PUBLISHED" });
            foreach (var property in new[] { new MM.VirtualMachineProperty { PropertyName = "VirtualMachine.Cafe.Blueprint.Id", PropertyValue = machine.VirtualMachineName }, new MM.VirtualMachineProperty { PropertyName = "VirtualMachine.Cafe.Blueprint.Component.Id", PropertyValue = "db" } })
            {
                management.AddToVirtualMachineProperties(property);
                management.SetLink(property, "VirtualMachine", machine);
            }
        }

        management.SaveChanges();

        // A domain of its own (see below), trusting the appliance as this one does.
        var domain = AppDomain.CreateDomain("upgrade", null, AppDomain.CurrentDomain.SetupInformation);
        // The thumbprint is handed over as domain data because the callback runs in the other
        // domain and reads it there.
        domain.SetData("appliance", cafe.ApplianceCertificate.Thumbprint);
        // ServicePointManager settings belong to each application domain, so the new domain gets
        // its own validation callback that accepts only the appliance certificate by its hash.
        domain.DoCallBack(() => ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == (string)AppDomain.CurrentDomain.GetData("appliance"));
        // Batch size 1 makes each of the two template machines its own batch; the program must
        // exit with 0.
        Assert.Equal(0, domain.ExecuteAssembly(typeof(Program).Assembly.Location, new[] { "UpgradeMachineBlueprints", "-b", "1", "-s", "127.0.0.1,1", "-d", "vcac" }));
        AppDomain.Unload(domain);
        // A new model context, so the queries below read what the upgrade wrote.
        management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
        // After the upgrade the old template no longer exists.
        Assert.DoesNotContain(management.VirtualMachineTemplates.ToList(), t => t.VirtualMachineTemplateID == template.VirtualMachineTemplateID);

        Ok("FixVirtualMachines");
        // The upgraded machines outlive their deleted blueprint, named by the upgrade; the others take their documents' names.
        var named = machines.Select(machine => management.VirtualMachines.Where(m => m.VirtualMachineID == machine.VirtualMachineID).ToList().Single());
        // The tuples follow machines' order: the template machines keep the template's name with
        // the component "Machine", and the document machines take the document name and component
        // "db".
        Assert.Equal(new[] { ("vcac-web", "Machine"), ("vcac-web", "Machine"), ("doc-vcac-vm2", "db"), ("doc-vcac-vm3", "db") }, named.Select(m => (m.BlueprintName, m.ComponentName)));
        // The child names its parent; the parent, which the child names, has none.
        var parents = ModelContextFactory.CreateModelContext<ManagementModelEntities>().VirtualMachines.Expand(m => m.ParentVirtualMachine).ToList();
        Assert.Equal(machines[0].VirtualMachineID, parents.Single(m => m.VirtualMachineID == machines[1].VirtualMachineID).ParentVirtualMachine.VirtualMachineID);
        Assert.Null(parents.Single(m => m.VirtualMachineID == machines[0].VirtualMachineID).ParentVirtualMachine);
    }

    [Fact]
    public void PropertyDefinitionsAreMigratedToThePropertiesServiceAndRemoved()
    {
        var management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
        // Each definition exists both in the database and in the properties service for the
        // fixture's tenant.
        foreach (var (id, name) in new[] { (1, "vcac.Owner"), (2, "vcac.CostCenter") })
        {
            management.AddToPropertyDefinitions(new MM.PropertyDefinition { Id = id, PropertyName = name });
            cafe.Appliance.AddPropertyDefinition(new JObject { ["id"] = name, ["tenantId"] = CafeAppliance.Tenant });
        }

        management.SaveChanges();
        Ok("UpgradePropertyDefinitions");
        // After the upgrade the database holds no property definitions.
        Assert.Empty(ModelContextFactory.CreateModelContext<ManagementModelEntities>().PropertyDefinitions.ToList());
    }

    [Fact]
    public void DatabaseCommandsReachSqlServer()
    {
        // A server that takes connections and closes them: the command gets as far as SQL Server's pre-login.
        var sql = new TcpListener(IPAddress.Loopback, 0);
        sql.Start();
        // Counts accepted connections; Interlocked because the accept loop runs on another thread.
        int connections = 0;
        // Each accepted client is disposed at once; the loop ends only when AcceptTcpClient throws
        // after the listener stops.
        Task.Run(() => { while (true) using (sql.AcceptTcpClient()) Interlocked.Increment(ref connections); });
        // A domain of its own: under Mono the model metadata leaves its domain's appSettings unread.
        var domain = AppDomain.CreateDomain("sql", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            var server = "127.0.0.1," + ((IPEndPoint)sql.LocalEndpoint).Port;
            // The command fails with 1, since no login can succeed, but the connection count
            // proves it reached the server.
            Assert.Equal(1, domain.ExecuteAssembly(typeof(Program).Assembly.Location, new[] { "MoveRegistrationDataToFile", "-s", server, "-d", "vcac", "-su", "sa", "-sp", "x", "-f", "none.xml" }));
            Assert.NotEqual(0, connections);
        }
        finally
        {
            AppDomain.Unload(domain);
            sql.Stop();
        }
    }

    /// <summary>
    /// Builds a self-signed 1024-bit RSA certificate with issuer and subject both set to the common
    /// name. It is valid from a day ago to a day ahead and uses the current tick count as serial
    /// number. The result is built from the encoded bytes only, so it carries no private key.
    /// </summary>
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
