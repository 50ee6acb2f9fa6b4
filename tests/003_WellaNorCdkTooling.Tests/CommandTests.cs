/*
 * Drives the command-line tool end to end through Tool.Run, one test per command group. Each test
 * checks the exit code (0 on success, 1 on refusal or error), the printed output, and repository
 * records read back through Tool.Context. State is prepared either by writing records straight
 * through the data contexts (SeedModel, DEM, licence key) or by running earlier commands. For
 * example, Workflow-Install must run before Events-Install, Schedule-Install and Package-Export.
 * Input files are written into Tool.WorkDirectory().
 */
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository.SecurityModel;
using WellaNor.Repository.StandIn;
using Xunit;
using File = System.IO.File;
using LicenseKey = WellaNor.ManagementModel.LicenseKey;
using ManagementModelEntities = WellaNor.ManagementModel.ManagementModelEntities;

namespace WellaNor.Cdk.Tooling.Tests
{
    using Model = WellaNor.Repository.RepositoryModel.Model;

    /// <summary>
    /// One test per command group, each run as "Cloudutil.exe &lt;Command&gt; … --repository &lt;stand-in&gt;".
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// A minimal WF4 activity: one Sequence holding one WriteLine. Install, update, rollback
        /// and package tests use it as a valid workflow definition.
        /// </summary>
        private const string HelloXaml = "<Activity x:Class=\"Hello\" xmlns=\"http://schemas.microsoft.com/netfx/2009/xaml/activities\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Sequence><WriteLine Text=\"Hello\" /></Sequence></Activity>";

        /// <summary>
        /// A conceptual schema with one entity set, Books, of type Book (key Id, plus Title).
        /// Client-Generate receives it wrapped in an edmx.
        /// </summary>
        private const string Csdl = "<Schema Namespace=\"LibraryModel\" xmlns=\"http://schemas.microsoft.com/ado/2008/09/edm\"><EntityContainer Name=\"LibraryContext\"><EntitySet Name=\"Books\" EntityType=\"LibraryModel.Book\" /></EntityContainer><EntityType Name=\"Book\"><Key><PropertyRef Name=\"Id\" /></Key><Property Name=\"Id\" Type=\"Int32\" Nullable=\"false\" /><Property Name=\"Title\" Type=\"String\" /></EntityType></Schema>";

        /// <summary>
        /// Builds a security config with one task, "Read &lt;entity&gt;", granting Read on the
        /// entity, and one role, Readers, holding that task. Both application and model are set to
        /// the model name. For example, ("Catalog", "Item") yields the task "Read Item", which the
        /// export assertions look for.
        /// </summary>
        private static string SecurityConfig(string model, string entity)
        {
            return "<securityConfig application=\"" + model + "\" model=\"" + model + "\" xmlns=\"http://www.wellanor.com/schemas/2009/SecurityConfig/\">"
                + "<tasks><task name=\"Read " + entity + "\"><permission type=\"Read\" entity=\"" + entity + "\" /></task></tasks>"
                + "<roles><role name=\"Readers\"><task>Read " + entity + "</task></role></roles></securityConfig>";
        }

        /// <summary>
        /// The DEM is written straight through the repository context. The commands below find it
        /// by its name, Worker-A.
        /// </summary>
        [Fact]
        public void DemCommandsListAgentsAndLinkSkills()
        {
            var context = Tool.Context<RepositoryModelEntities>();
            context.AddToDEMs(new DEM { FriendlyName = "Worker-A", InstanceName = "Worker-A" });
            context.SaveChanges();
            string output;
            // Both skills are installed first and then linked in a single DEM-Add-Skills call,
            // whose -s value is a comma-separated list.
            Assert.Equal(0, Tool.Run(out output, "Skill-Install", "-n", "Dem-Skill"));

            Assert.Equal(0, Tool.Run(out output, "Skill-Install", "-n", "Dem-Other"));

            Assert.Equal(0, Tool.Run(out output, "DEM-Add-Skills", "-n", "Worker-A", "-s", "Dem-Skill,Dem-Other"));
            Assert.Equal(0, Tool.Run(out output, "DEM-List"));
            // DEM-List prints the skills comma-joined, here in the order given. The trailing \s
            // stops the match from accepting a longer skill name.
            Assert.Matches(@"Worker-A\s+Worker\s+Dem-Skill,Dem-Other\s", output);

            // Removing one skill leaves the other linked, so the second listing shows only
            // Dem-Other.
            Assert.Equal(0, Tool.Run(out output, "DEM-Remove-Skills", "-n", "Worker-A", "-s", "Dem-Skill"));
            Tool.Run(out output, "DEM-List");
            Assert.Matches(@"Worker-A\s+Worker\s+Dem-Other\s", output);
        }

        [Fact]
        public void AssemblyCommandsInstallListAndUninstall()
        {
            // The file to install is RepositoryStandIn's own assembly, which is listed afterwards
            // as RepositoryStandIn.exe.
            var file = typeof(RepositoryStandIn).Assembly.Location;
            string output;
            Assert.Equal(0, Tool.Run(out output, "Assembly-Install", "-f", file));
            // A second install of the same file exits with 1.
            Assert.Equal(1, Tool.Run(out output, "Assembly-Install", "-f", file));
            Assert.Equal(0, Tool.Run(out output, "Assembly-List"));
            Assert.Contains("RepositoryStandIn.exe", output);
            // Reading the stored row back shows that the file's bytes were uploaded, not just its
            // name recorded.
            Assert.NotNull(Tool.Context<RepositoryModelEntities>().RepositoryAssemblies.Where(a => a.FileName == "RepositoryStandIn.exe").ToList().Single().Content);

            // A core assembly is refused before the repository is asked.
            Assert.Equal(1, Tool.Run(out output, "Assembly-Uninstall", "-f", "WellaNor.ProfileModel.dll"));
            // 002's installer installs 031's activities assembly (its types list through the WF4 and designer stand-ins)
            // and upgrades it by uninstalling the older copy through the tool.
            Assert.Equal(0, Tool.Run(out output, "Assembly-Install", "-f", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WellaNor.Cdk.Activities.dll")));
            Assert.Equal(0, Tool.Run(out output, "Assembly-Uninstall", "-f", "WellaNor.Cdk.Activities.dll"));
            Assert.Equal(0, Tool.Run(out output, "Assembly-Uninstall", "-f", "RepositoryStandIn.exe"));
            Tool.Run(out output, "Assembly-List");
            Assert.DoesNotContain("RepositoryStandIn.exe", output);
        }

        [Fact]
        public void ClientGenerateWritesTheClientOfAnEdmx()
        {
            var directory = Tool.WorkDirectory();
            var edmx = Path.Combine(directory, "Library.edmx");
            // The edmx wraps the conceptual schema in Runtime/ConceptualModels. Client-Generate
            // reads the entity types from there.
            File.WriteAllText(edmx, "<edmx:Edmx Version=\"2.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2008/10/edmx\"><edmx:Runtime><edmx:ConceptualModels>" + Csdl + "</edmx:ConceptualModels></edmx:Runtime></edmx:Edmx>");
            var security = Path.Combine(directory, "Security.xml");
            File.WriteAllText(security, SecurityConfig("Library", "Book"));
            var client = Path.Combine(directory, "LibraryClient.cs");

            string output;
            Assert.Equal(0, Tool.Run(out output, "Client-Generate", "-f", edmx, "-c", security, "-o", client, "-s", "sqlhost", "-d", "library", "-u", "sa", "-p", "pw"));
            // Only the class for the CSDL's entity type is checked in the generated client.
            Assert.Contains("public class Book", File.ReadAllText(client));
        }

        [Fact]
        public void EventsCommandsInstallListAndUninstall()
        {
            // The events config below refers to model Shop and entity Order, so both are seeded
            // before it is installed.
            SeedModel("Shop", "Order", "Shop.Model.dll");
            var directory = Tool.WorkDirectory();
            var xaml = Path.Combine(directory, "OrderFlow.xaml");
            File.WriteAllText(xaml, HelloXaml);
            var events = Path.Combine(directory, "events.xml");
            // Ties workflow OrderFlow to creations of Shop's Order (update and delete off),
            // filtered to orders whose Total is greater than 100.
            File.WriteAllText(events, "<eventConfig xmlns=\"http://www.wellanor.com/schemas/2009/EventConfig/\"><entityEvent workflow=\"OrderFlow\" model=\"Shop\" entity=\"Order\" create=\"true\" update=\"false\" delete=\"false\"><entityFilter property=\"Total\" expression=\"GreaterThan\" value=\"100\" /></entityEvent></eventConfig>");
            string output;
            // The workflow must exist in the repository before an event can name it.
            Assert.Equal(0, Tool.Run(out output, "Workflow-Install", "-f", xaml, "-n", "OrderFlow", "--Force"));

            Assert.Equal(0, Tool.Run(out output, "Events-Install", "-c", events));
            Tool.Run(out output, "Events-List");
            // Events-List shows create="true" as "Is Created" and prints the filter as property,
            // expression and value.
            Assert.Matches(@"OrderFlow\s+Order\s+Is Created\s+Total GreaterThan 100", output);

            // Uninstalling by the workflow's name removes its event configuration.
            Assert.Equal(0, Tool.Run(out output, "Events-Uninstall", "-n", "OrderFlow"));
            Tool.Run(out output, "Events-List");
            Assert.DoesNotContain("OrderFlow", output);
        }

        [Fact]
        public void FileCommandsKeepRevisionsExportAndRemove()
        {
            var directory = Tool.WorkDirectory();
            var first = Path.Combine(directory, "first.txt");
            var second = Path.Combine(directory, "second.txt");
            var exported = Path.Combine(directory, "exported.txt");
            File.WriteAllText(first, "first");
            File.WriteAllText(second, "second");
            string output;

            // The import creates the file Notes with a description; the update then adds its
            // content as a newer revision.
            Assert.Equal(0, Tool.Run(out output, "File-Import", "-f", first, "-n", "Notes", "-d", "release notes"));
            Assert.Equal(0, Tool.Run(out output, "File-Update", "-f", second, "-n", "Notes"));
            // Export writes the latest revision, so the exported text is "second".
            Assert.Equal(0, Tool.Run(out output, "File-Export", "-n", "Notes", "-o", exported));
            Assert.Equal("second", File.ReadAllText(exported));

            // After rolling back to revision 1, export yields the first content again.
            Assert.Equal(0, Tool.Run(out output, "File-Rollback", "-n", "Notes", "-r", "1"));
            Assert.Equal(0, Tool.Run(out output, "File-Export", "-n", "Notes", "-o", exported));
            Assert.Equal("first", File.ReadAllText(exported));

            // The test expects two File-List lines for Notes afterwards: import, update and
            // rollback give three revisions, and one of them is removed here.
            Assert.Equal(0, Tool.Run(out output, "File-Remove-Rev", "-n", "Notes", "-r", "2"));
            Tool.Run(out output, "File-List");
            Assert.Equal(2, output.Split('\n').Count(line => line.StartsWith("Notes")));

            // File-Remove-All drops every revision, so the name vanishes from the listing.
            Assert.Equal(0, Tool.Run(out output, "File-Remove-All", "-n", "Notes"));
            Tool.Run(out output, "File-List");
            Assert.DoesNotContain("Notes", output);
        }

        [Fact]
        public void ModelCommandsListAndUninstall()
        {
            SeedModel("Library", "Book", "Library.Model.dll");
            string output;
            Assert.Equal(0, Tool.Run(out output, "Model-List"));
            Assert.Contains("Library", output);

            // Uninstalling by the assembly's file name also removes the model's entities, as the
            // two queries below check.
            Assert.Equal(0, Tool.Run(out output, "Model-Uninstall", "-f", "Library.Model.dll"));
            var metaModel = Tool.Context<RepositoryModelEntities>();
            Assert.Empty(metaModel.RepositoryAssemblies.Where(a => a.FileName == "Library.Model.dll").ToList());
            Assert.Empty(metaModel.RepositoryEntities.Where(e => e.Name == "Book").ToList());

            // A model without a security application is uninstalled all the same.
            SeedModel("Atlas", "Map", "Atlas.Model.dll", false);
            Assert.Equal(0, Tool.Run(out output, "Model-Uninstall", "-f", "Atlas.Model.dll"));
        }

        [Fact]
        public void ModelConfigImportSendsTheSecurityConfig()
        {
            // No security application yet: the import creates it.
            SeedModel("Catalog", "Item", "Catalog.Model.dll", false);
            var directory = Tool.WorkDirectory();
            var security = Path.Combine(directory, "CatalogSecurityConfig.xml");
            File.WriteAllText(security, SecurityConfig("Catalog", "Item"));
            string output;

            // The import reads the application and model names from the file itself, so no name is
            // passed on the command line.
            Assert.Equal(0, Tool.Run(out output, "Model-Config-Import", "-c", security));
            Assert.Equal(0, Tool.Run(out output, "Model-Config-Export", "-n", "Catalog", "-o", Path.Combine(directory, "catalog.xml")));
            XNamespace ns = "http://www.wellanor.com/schemas/2009/SecurityConfig/";
            var exported = XDocument.Load(Path.Combine(directory, "catalog.xml")).Root;
            // The exported config must hold the task and role built by SecurityConfig unchanged.
            var task = exported.Element(ns + "tasks").Elements(ns + "task").Single(t => (string)t.Attribute("name") == "Read Item");
            Assert.Equal("Item", (string)task.Element(ns + "permission").Attribute("entity"));
            Assert.Equal("Read Item", (string)exported.Element(ns + "roles").Element(ns + "role").Element(ns + "task"));

            // A core model is refused.
            Assert.Equal(1, Tool.Run(out output, "Model-Config-Export", "-n", "ManagementModel", "-o", Path.Combine(directory, "exported.xml")));
            // The refused export writes no file at all.
            Assert.False(File.Exists(Path.Combine(directory, "exported.xml")));
        }

        [Fact]
        public void OperationCommandsCreateListAndDelete()
        {
            var directory = Tool.WorkDirectory();
            var definition = Path.Combine(directory, "operation.xml");
            // One operation, Reboot, whose only authorized task is Operator.
            File.WriteAllText(definition, "<customOperations xmlns=\"http://www.wellanor.com/schemas/2009/CustomOperationConfig/\"><operation name=\"Reboot\" displayName=\"Reboot machine\" menuOrderIndex=\"1\" uriTemplate=\"~/Reboot/{0}\"><authorizedTasks><task>Operator</task></authorizedTasks></operation></customOperations>");
            string output;

            Assert.Equal(0, Tool.Run(out output, "Operation-Create", "-c", definition));
            Tool.Run(out output, "Operation-List");
            Assert.Contains("Reboot", output);
            // With one authorized task, the stored TaskName is that task's name in square
            // brackets.
            Assert.Equal("[Operator]", Tool.Context<ManagementModelEntities>().MachineOperations.Where(o => o.Name == "Reboot").ToList().Single().TaskName);

            // --Force is passed so the delete runs without asking for confirmation.
            Assert.Equal(0, Tool.Run(out output, "Operation-Delete", "-n", "Reboot", "--Force"));
            Assert.Contains("The operation was removed.", output);
            Tool.Run(out output, "Operation-List");
            Assert.DoesNotContain("Reboot", output);
            // A second delete of the same operation exits with 1 and names the missing operation.
            Assert.Equal(1, Tool.Run(out output, "Operation-Delete", "-n", "Reboot", "--Force"));
            Assert.Contains("Operation does not exist for Reboot.", output);
        }

        [Fact]
        public void OperationCreateReportsAFileTheSchemaRejects()
        {
            var definition = Path.Combine(Tool.WorkDirectory(), "operation.xml");
            // An element the operation schema does not allow makes the file invalid before
            // anything is stored.
            File.WriteAllText(definition, "<customOperations xmlns=\"http://www.wellanor.com/schemas/2009/CustomOperationConfig/\"><unknown /></customOperations>");
            string output;

            Assert.Equal(1, Tool.Run(out output, "Operation-Create", "-c", definition));
            Assert.Contains("Invalid operation configuration file.", output);
        }

        [Fact]
        public void PackageExportWritesAssembliesWorkflowsAndFiles()
        {
            var directory = Tool.WorkDirectory();
            var assembly = typeof(CommandTests).Assembly.Location;
            var xaml = Path.Combine(directory, "PackFlow.xaml");
            File.WriteAllText(xaml, HelloXaml);
            var notes = Path.Combine(directory, "notes.txt");
            File.WriteAllText(notes, "notes");
            var definition = Path.Combine(directory, "package.xml");
            // The tool builds the package in the temp directory named after it, shared by every run on
            // this machine (other clones' tests too): a name of this run's own keeps them apart.
            var name = "Pack" + System.Guid.NewGuid().ToString("N");
            // The definition packs the test assembly, the workflow PackFlow with its skills,
            // events and schedules, and the repository file PackNotes.
            File.WriteAllText(definition, "<packageExport name=\"" + name + "\" xmlns=\"http://www.wellanor.com/schemas/2009/PackageExportConfig/\"><packagedAssemblies><assembly>" + Path.GetFileName(assembly) + "</assembly></packagedAssemblies>"
                + "<packagedWorkflows includeSkills=\"true\" includeEvents=\"true\" includeSchedules=\"true\"><workflow>PackFlow</workflow></packagedWorkflows><packagedFiles><file>PackNotes</file></packagedFiles></packageExport>");
            string output;
            // Everything the definition names must already be in the repository when
            // Package-Export runs.
            Assert.Equal(0, Tool.Run(out output, "Assembly-Install", "-f", assembly));
            Assert.Equal(0, Tool.Run(out output, "Workflow-Install", "-f", xaml, "-n", "PackFlow", "--Force"));
            Assert.Equal(0, Tool.Run(out output, "File-Import", "-f", notes, "-n", "PackNotes"));

            Assert.Equal(0, Tool.Run(out output, "Package-Export", "-f", definition, "-o", directory));
            // The package is a zip archive named "<name>.model" in the -o directory.
            using (var package = new ZipArchive(File.OpenRead(Path.Combine(directory, name + ".model"))))
            {
                // Expects exactly four entries: the assembly under its file name, a generated
                // "<name>-ImportConfig.xml", the workflow as PackFlow.xaml, and the file under its
                // repository name with no extension. Both lists are sorted ordinally, so entry
                // order does not matter.
                Assert.Equal(
                    new[] { Path.GetFileName(assembly), name + "-ImportConfig.xml", "PackFlow.xaml", "PackNotes" }.OrderBy(n => n, System.StringComparer.Ordinal).ToArray(),
                    package.Entries.Select(e => e.FullName).OrderBy(n => n, System.StringComparer.Ordinal).ToArray());
            }
        }

        [Fact]
        public void ScheduleCommandsInstallListAndUninstall()
        {
            var directory = Tool.WorkDirectory();
            var xaml = Path.Combine(directory, "Nightly.xaml");
            File.WriteAllText(xaml, HelloXaml);
            var schedule = Path.Combine(directory, "schedule.xml");
            // Schedules workflow Nightly daily at 02:00:00. The workflow is installed first so the
            // schedule can refer to it.
            File.WriteAllText(schedule, "<scheduleConfig xmlns=\"http://www.wellanor.com/schemas/2009/ScheduleConfig/\"><scheduleWorkflow workflow=\"Nightly\"><dailySchedule timeOfDay=\"02:00:00\" /></scheduleWorkflow></scheduleConfig>");
            string output;
            Assert.Equal(0, Tool.Run(out output, "Workflow-Install", "-f", xaml, "-n", "Nightly", "--Force"));

            Assert.Equal(0, Tool.Run(out output, "Schedule-Install", "-c", schedule));
            Tool.Run(out output, "Schedule-List");
            // Schedule-List prints the workflow name followed by the schedule kind.
            Assert.Matches(@"Nightly\s+Daily", output);

            // Uninstalling a schedule takes the workflow name through -s.
            Assert.Equal(0, Tool.Run(out output, "Schedule-Uninstall", "-s", "Nightly"));
            Tool.Run(out output, "Schedule-List");
            Assert.DoesNotContain("Nightly", output);
        }

        [Fact]
        public void SkillCommandsCreateListAndDelete()
        {
            string output;
            Assert.Equal(0, Tool.Run(out output, "Skill-Install", "-n", "Linux"));
            // Installing an existing skill name exits with 1.
            Assert.Equal(1, Tool.Run(out output, "Skill-Install", "-n", "Linux"));
            Tool.Run(out output, "Skill-List");
            Assert.Contains("Linux", output);

            Assert.Equal(0, Tool.Run(out output, "Skill-Uninstall", "-n", "Linux"));
            Tool.Run(out output, "Skill-List");
            Assert.DoesNotContain("Linux", output);
        }

        [Fact]
        public void WorkflowCommandsInstallLinkSkillsAndUninstall()
        {
            var directory = Tool.WorkDirectory();
            var xaml = Path.Combine(directory, "Greeter.xaml");
            File.WriteAllText(xaml, HelloXaml);
            string output;
            Assert.Equal(0, Tool.Run(out output, "Skill-Install", "-n", "Greeting"));
            Assert.Equal(0, Tool.Run(out output, "Skill-Install", "-n", "Welcoming"));

            // Install links Greeting at once; the next two calls swap it for Welcoming.
            Assert.Equal(0, Tool.Run(out output, "Workflow-Install", "-f", xaml, "-n", "Greeter", "-s", "Greeting", "--Force"));
            Assert.Equal(0, Tool.Run(out output, "Workflow-Add-Skills", "-n", "Greeter", "-s", "Welcoming"));
            Assert.Equal(0, Tool.Run(out output, "Workflow-Remove-Skills", "-n", "Greeter", "-s", "Greeting"));
            Tool.Run(out output, "Workflow-List");
            // Welcoming is the only skill left. The column before it reads 0 for this first
            // install.
            Assert.Matches(@"Greeter\s+0\s+Welcoming\s", output);
            // The stored XamlDefinition is the file's text unchanged.
            Assert.Equal(HelloXaml, Tool.Context<RepositoryModelEntities>().WorkflowDefinitions.Where(w => w.Name == "Greeter").ToList().Single().XamlDefinition);

            // A core workflow is refused.
            Assert.Equal(1, Tool.Run(out output, "Workflow-Uninstall", "-n", "VMPSMasterWorkflow32"));
            Assert.Equal(0, Tool.Run(out output, "Workflow-Uninstall", "-n", "Greeter"));
            Tool.Run(out output, "Workflow-List");
            Assert.DoesNotContain("Greeter", output);
        }

        [Fact]
        public void WorkflowSkillChangesOnAMissingWorkflowFail()
        {
            string output;
            // Adding or removing skills on an unknown workflow exits with 1 either way.
            Assert.Equal(1, Tool.Run(out output, "Workflow-Add-Skills", "-n", "NoSuchFlow", "-s", "Greeting"));
            Assert.Equal(1, Tool.Run(out output, "Workflow-Remove-Skills", "-n", "NoSuchFlow", "-s", "Greeting"));
        }

        [Fact]
        public void UnlicensedInstallIsRefusedTheDesignCenter()
        {
            // No licence key is stored in the configured repository: the install is unlicensed,
            // and the design center (started without arguments) is refused before any window.
            string output;
            // RunExactly is called with no arguments, which starts the design center.
            Assert.Equal(1, Tool.RunExactly(out output));
            Assert.Equal("Feature Published is not licensed. Your license may have expired.", output.Trim());

            // A stored key is put to the repository's licence validation, which refuses it.
            var context = Tool.Context<ManagementModelEntities>();
            var key = new LicenseKey { SerialNumber = "AAAAA-BBBBB-CCCCC-DDDDD" };
            context.AddToLicenseKeys(key);
            context.SaveChanges();
            var log = new StringWriter();
            // Routing the repository's log to a writer captures the requests it served. The check
            // after the run looks for a licence validation answered with 403.
            Tool.StandIn.Log = log;
            try
            {
                Assert.Equal(1, Tool.RunExactly(out output));
            }
            finally
            {
                // The log and the key are reset even when the run fails, so later design-center
                // runs again find no key, which the first half of this test relies on.
                Tool.StandIn.Log = null;
                context.DeleteObject(key);
                context.SaveChanges();
            }
            // Each line is trimmed so that a '\r' left by Split('\n') does not break the
            // comparison.
            Assert.Equal(new[] { "License is invalid.", "Feature Published is not licensed. Your license may have expired." }, output.Trim().Split('\n').Select(l => l.Trim()));
            Assert.Contains("ValidateLicenseKeyRequest -> 403", log.ToString());
        }

        [Fact]
        public void WorkflowUpdateValidatesTheNewDefinition()
        {
            var directory = Tool.WorkDirectory();
            var xaml = Path.Combine(directory, "Updater.xaml");
            File.WriteAllText(xaml, HelloXaml);
            var broken = Path.Combine(directory, "Broken.xaml");
            File.WriteAllText(broken, "not a workflow");
            string output;
            Assert.Equal(0, Tool.Run(out output, "Workflow-Install", "-f", xaml, "-n", "Updater"));

            // The broken file is refused and adds no revision.
            Assert.Equal(1, Tool.Run(out output, "Workflow-Update", "-f", broken, "-n", "Updater"));
            Assert.Equal(0, Tool.Run(out output, "Workflow-Update", "-f", xaml, "-n", "Updater", "-d", "second"));
            var revisions = Tool.Context<RepositoryModelEntities>().WorkflowDefinitions.Where(w => w.Name == "Updater").ToList();
            // Only revision 0 from the install and revision 1 from the good update remain.
            Assert.Equal(new[] { 0, 1 }, revisions.Select(w => w.Revision).OrderBy(r => r));
        }

        [Fact]
        public void WorkflowRollbackToThePreviousRevision()
        {
            var directory = Tool.WorkDirectory();
            var first = Path.Combine(directory, "First.xaml");
            File.WriteAllText(first, HelloXaml);
            var second = Path.Combine(directory, "Second.xaml");
            // The two files differ only in the WriteLine text, so comparing XAML tells the
            // revisions apart.
            File.WriteAllText(second, HelloXaml.Replace("Hello\" />", "Hello again\" />"));
            string output;
            Assert.Equal(0, Tool.Run(out output, "Workflow-Install", "-f", first, "-n", "Roller", "--Force"));
            Assert.Equal(0, Tool.Run(out output, "Workflow-Update", "-f", second, "-n", "Roller"));

            // Rolling back to "previous" adds revision 2 carrying revision 0's XAML. Revision 1 is
            // not deleted.
            Assert.Equal(0, Tool.Run(out output, "Workflow-Rollback", "-n", "Roller", "-r", "previous"));
            var latest = Tool.Context<RepositoryModelEntities>().WorkflowDefinitions.Where(w => w.Name == "Roller").ToList().OrderBy(w => w.Revision).Last();
            Assert.Equal(2, latest.Revision);
            Assert.Equal(HelloXaml, latest.XamlDefinition);
        }

        [Fact]
        public void ModelInstallReadsTheModelAndInstallsItsSecurity()
        {
            var directory = Tool.WorkDirectory();
            var model = CompileModel(directory);
            var security = Path.Combine(directory, "ShelfSecurityConfig.xml");
            // Adds a role assignment giving Readers to Everyone in scope Main, which the export at
            // the end must carry.
            File.WriteAllText(security, SecurityConfig("Shelf", "Volume").Replace("</roles>",
                "</roles><roleAssignments scope=\"Main\"><roleAssignment role=\"Readers\"><identity>Everyone</identity></roleAssignment></roleAssignments>"));
            string output;

            Assert.Equal(0, Tool.Run(out output, "Model-Install", "-f", model, "-c", security, "-s", "sqlhost", "-d", "shelf", "-u", "sa", "-p", "pw"));
            // Expand loads the entity's Model navigation property in the same query, so Model.Name
            // can be read.
            var entity = Tool.Context<RepositoryModelEntities>().RepositoryEntities.Expand(e => e.Model).Where(e => e.Name == "Volume").ToList().Single();
            Assert.Equal(new[] { "Shelf", "Volumes" }, new[] { entity.Model.Name, entity.EntitySetName });
            var exported = Path.Combine(directory, "exported.xml");
            Assert.Equal(0, Tool.Run(out output, "Model-Config-Export", "-n", "Shelf", "-o", exported));
            XNamespace ns = "http://www.wellanor.com/schemas/2009/SecurityConfig/";
            // Everyone appears in the export, so Model-Install stored the role assignments along
            // with tasks and roles.
            Assert.Equal("Everyone", (string)XDocument.Load(exported).Descendants(ns + "identity").Single());
        }

        [Fact]
        public void ParseErrorsEndTheRunWithExitCodeOne()
        {
            string output;
            // An unknown command word is rejected by the parser with exit code 1.
            Assert.Equal(1, Tool.RunExactly(out output, "Skill-Frobnicate"));
            Assert.Contains("Unknown command", output);

            // Skill-Install without -n fails the same way, and the message names the missing
            // argument.
            Assert.Equal(1, Tool.Run(out output, "Skill-Install"));
            Assert.Contains("The required argument 'Name' is missing.", output);
        }

        /// <summary>A model assembly as a user builds one: an ObjectContext over embedded conceptual, storage and mapping schemas.</summary>
        private static string CompileModel(string directory)
        {
            // The three schemas share the container names ShelfContext and ShelfStore and the
            // entity set Volumes; the mapping ties Volume's properties to the store columns one by
            // one.
            File.WriteAllText(Path.Combine(directory, "Shelf.csdl"), "<Schema Namespace=\"ShelfModel\" xmlns=\"http://schemas.microsoft.com/ado/2008/09/edm\"><EntityContainer Name=\"ShelfContext\"><EntitySet Name=\"Volumes\" EntityType=\"ShelfModel.Volume\" /></EntityContainer>"
                + "<EntityType Name=\"Volume\"><Key><PropertyRef Name=\"Id\" /></Key><Property Name=\"Id\" Type=\"Int32\" Nullable=\"false\" /><Property Name=\"Title\" Type=\"String\" MaxLength=\"200\" /><Property Name=\"Added\" Type=\"DateTime\" /></EntityType></Schema>");
            File.WriteAllText(Path.Combine(directory, "Shelf.ssdl"), "<Schema Namespace=\"ShelfModel.Store\" Provider=\"System.Data.SqlClient\" ProviderManifestToken=\"2008\" xmlns=\"http://schemas.microsoft.com/ado/2009/02/edm/ssdl\"><EntityContainer Name=\"ShelfStore\"><EntitySet Name=\"Volumes\" EntityType=\"ShelfModel.Store.Volumes\" Schema=\"dbo\" /></EntityContainer>"
                + "<EntityType Name=\"Volumes\"><Key><PropertyRef Name=\"Id\" /></Key><Property Name=\"Id\" Type=\"int\" Nullable=\"false\" /><Property Name=\"Title\" Type=\"nvarchar\" MaxLength=\"200\" /><Property Name=\"Added\" Type=\"datetime\" /></EntityType></Schema>");
            File.WriteAllText(Path.Combine(directory, "Shelf.msl"), "<Mapping Space=\"C-S\" xmlns=\"http://schemas.microsoft.com/ado/2008/09/mapping/cs\"><EntityContainerMapping StorageEntityContainer=\"ShelfStore\" CdmEntityContainer=\"ShelfContext\"><EntitySetMapping Name=\"Volumes\"><EntityTypeMapping TypeName=\"ShelfModel.Volume\"><MappingFragment StoreEntitySet=\"Volumes\">"
                + "<ScalarProperty Name=\"Id\" ColumnName=\"Id\" /><ScalarProperty Name=\"Title\" ColumnName=\"Title\" /><ScalarProperty Name=\"Added\" ColumnName=\"Added\" /></MappingFragment></EntityTypeMapping></EntitySetMapping></EntityContainerMapping></Mapping>");
            // The output is Shelf.Model.dll in the work directory. The references cover
            // ObjectContext and EntityConnection.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Data.Entity.dll" }, Path.Combine(directory, "Shelf.Model.dll"));
            // The schemas are embedded under their file names. Model-Install can learn of Volume
            // and Volumes only through them.
            parameters.EmbeddedResources.AddRange(new[] { "Shelf.csdl", "Shelf.ssdl", "Shelf.msl" }.Select(f => Path.Combine(directory, f)).ToArray());
            // The context's constructor passes the container name ShelfContext, which matches the
            // CSDL's EntityContainer.
            var results = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(parameters,
                "namespace ShelfModel { public class ShelfContext : System.Data.Objects.ObjectContext { public ShelfContext(System.Data.EntityClient.EntityConnection connection) : base(connection, \"ShelfContext\") { } } }");
            // CompilerErrorCollection holds warnings as well as errors, so a warning also fails
            // the test.
            Assert.Empty(results.Errors);
            return parameters.OutputAssembly;
        }

        /// <summary>
        /// Writes the records of an installed model straight through the data contexts. For
        /// example, ("Shop", "Order", "Shop.Model.dll") gives assembly Shop.Model, CLR type
        /// ShopModel.ShopContext, model Shop and entity Order in set Orders, linked entity to model
        /// to type to assembly.
        /// </summary>
        private static void SeedModel(string name, string entityName, string assemblyFile, bool application = true)
        {
            var context = Tool.Context<RepositoryModelEntities>();
            var assembly = new RepositoryAssembly { FileName = assemblyFile, FullyQualifiedName = name + ".Model", Content = new byte[] { 1 } };
            var clrType = new ClrType { TypeName = name + "Model." + name + "Context", Namespace = name + "Model" };
            var model = new Model { Name = name, AuthorizationStore = name };
            var entity = new RepositoryEntity { Name = entityName, EntitySetName = entityName + "s", Namespace = name + "Model" };
            // SetLink needs both ends tracked by the context, so every AddTo call comes before the
            // links.
            context.AddToRepositoryAssemblies(assembly);
            context.AddToClrTypes(clrType);
            context.AddToModels(model);
            context.AddToRepositoryEntities(entity);
            context.SetLink(clrType, c => c.Assembly, assembly);
            context.SetLink(model, m => m.ClrType, clrType);
            context.SetLink(entity, e => e.Model, model);
            context.SaveChanges();

            // With application false, no security Application named after the model exists. The
            // Model-Uninstall and Model-Config-Import tests depend on that case.
            if (!application) return;
            var security = Tool.Context<SecurityModelContext>();
            security.AddToApplications(new Application { Name = name });
            security.SaveChanges();
        }
    }
}
