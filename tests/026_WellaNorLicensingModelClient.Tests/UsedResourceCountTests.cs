using System;
using System.IO;
using System.Xml.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;
using Xunit;

namespace WellaNor.Licensing.Model.Client.Tests
{
    public class UsedResourceCountTests : IDisposable
    {
        private readonly RepositoryStandIn repository = new RepositoryStandIn();

        public UsedResourceCountTests()
        {
            repository.Start();
        }

        public void Dispose()
        {
            repository.Dispose();
        }

        /// <summary>Reads the counts where the repositoryAddress app setting names the stand-in (the port is known only now).</summary>
        public class Counter : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the new domain. The order is virtual sockets, physical sockets, then
            /// system users, which matches the expected array.
            /// </summary>
            public int[] Count()
            {
                return new[] { License.UsedVirtualSocketsCount, License.UsedPhysicalSocketsCount, License.UsedSystemUsersCount };
            }
        }

        private int[] CountInDomainPointedAtStandIn()
        {
            // The current configuration is the starting point, so its other settings carry over
            // into the new domain.
            var config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            config.Root.AddFirst(new XElement("appSettings", new XElement("add",
                new XAttribute("key", ModelContextFactory.RepositoryAddressAppSetting),
                new XAttribute("value", new Uri(repository.BaseAddress, "repository/")))));
            // A unique temporary file, deleted in the finally block, so repeated runs do not
            // collide.
            string configPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            config.Save(configPath);
            // The new domain shares the base directory, so it can load this test assembly.
            var domain = AppDomain.CreateDomain("counts", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configPath });
            try
            {
                // Unwrapping gives a proxy; Count executes in the new domain, where the written
                // configuration applies.
                return ((Counter)domain.CreateInstanceAndUnwrap(typeof(Counter).Assembly.FullName, typeof(Counter).FullName)).Count();
            }
            finally
            {
                // The domain is unloaded before its configuration file is deleted.
                AppDomain.Unload(domain);
                System.IO.File.Delete(configPath);
            }
        }

        [Fact]
        public void UsedResourcesAreCountedFromTheManagementModel()
        {
            var context = ModelContextFactory.CreateModelContext<ManagementModelEntities>(repository.GetServiceUri("ManagementModel"));
            var group = new EnterpriseAdminGroup { EnterpriseAdminID = Guid.NewGuid() };
            context.AddToEnterpriseAdminGroups(group);

            // Virtual hosts in an enterprise group count their processors, at least one; other hosts count nothing.
            Action<byte, int?, bool> host = (machineType, processors, inGroup) =>
            {
                // Entities.Count grows with every add, so each host name is distinct.
                var h = new Host { HostID = Guid.NewGuid(), HostName = "h" + context.Entities.Count, MachineType = machineType, HostProcessors = processors };
                context.AddToHosts(h);
                if (inGroup)
                {
                    // AddLink adds to a collection navigation; the single-valued VirtualMachine
                    // link below uses SetLink.
                    context.AddLink(h, "EnterpriseAdminGroups", group);
                }
            };
            host((byte)MachineTypeT.Virtual, 4, true);
            host((byte)MachineTypeT.Virtual, null, true);
            host((byte)MachineTypeT.Physical, 8, true);
            host((byte)MachineTypeT.Virtual, 2, false);

            // Physical machines count their processors only while their machine is managed.
            Func<bool, VirtualMachine> machine = managed =>
            {
                var vm = new VirtualMachine { VirtualMachineID = Guid.NewGuid(), VirtualMachineName = "vm" + context.Entities.Count, IsManaged = managed };
                context.AddToVirtualMachines(vm);
                return vm;
            };
            Action<int, VirtualMachine> physical = (processors, vm) =>
            {
                var pm = new PhysicalMachine { PhysicalMachineID = Guid.NewGuid(), ProcessorCount = processors };
                context.AddToPhysicalMachines(pm);
                if (vm != null)
                {
                    context.SetLink(pm, "VirtualMachine", vm);
                }
            };
            var owned = machine(true);
            physical(2, owned);
            physical(4, machine(false));
            physical(8, null);

            // Users count once they own a machine.
            var owner = new User { UserID = 1, UserName = "DOMAIN\\owner" };
            context.AddToUsers(owner);
            context.AddToUsers(new User { UserID = 2, UserName = "DOMAIN\\idle" });
            context.AddLink(owner, "VirtualMachines1", owned);
            // A single SaveChanges sends every add and link before the counts are read.
            context.SaveChanges();

            // Virtual sockets: 4 plus 1 for the host with null processors makes 5, while the
            // physical host and the ungrouped virtual host add nothing. Physical: only the 2 on
            // the managed machine. Users: only the owner, 1.
            Assert.Equal(new[] { 5, 2, 1 }, CountInDomainPointedAtStandIn());
        }
    }
}
