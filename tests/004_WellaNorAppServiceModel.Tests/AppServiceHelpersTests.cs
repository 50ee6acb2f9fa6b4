using System;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;
using Xunit;

namespace WellaNor.AppServiceModel.Tests
{
    public class AppServiceHelpersTests : IDisposable
    {
        private readonly RepositoryStandIn repository = new RepositoryStandIn();

        public AppServiceHelpersTests()
        {
            repository.Start();
        }

        public void Dispose()
        {
            repository.Dispose();
        }

        private ManagementModelEntities NewContext()
        {
            // Each call builds a fresh context, so no tracked entities or links carry over between
            // setup, action and checks.
            return ModelContextFactory.CreateModelContext<ManagementModelEntities>(repository.GetServiceUri("ManagementModel"));
        }

        [Fact]
        public void ExistingMachineJoinsAnAppServiceUpToTheTemplateMaximum()
        {
            var setup = NewContext();
            var owner = new User { UserID = 1, UserName = "DOMAIN\\owner" };
            var group = new ProvisioningGroup { GroupID = Guid.NewGuid(), GroupName = "Group" };
            var reservation = new HostReservation { HostReservationID = Guid.NewGuid() };
            var blueprint = new VirtualMachineTemplate { VirtualMachineTemplateID = Guid.NewGuid(), VirtualMachineTemplateName = "web" };
            // Id 3 is the template id later passed to the helper. MaximumInstances = 1 is the
            // limit that lets only one of the two candidates join.
            var componentTemplate = new AppServiceComponentTemplate { Id = 3, Name = "Web tier", MaximumInstances = 1 };
            setup.AddToUsers(owner);
            setup.AddToProvisioningGroups(group);
            setup.AddToHostReservations(reservation);
            // Entities must be added before SetLink can record a relationship between them;
            // SaveChanges then writes the links too.
            setup.SetLink(reservation, "ProvisioningGroup", group);
            setup.AddToVirtualMachineTemplates(blueprint);
            setup.AddToAppServiceComponentTemplates(componentTemplate);
            setup.SetLink(componentTemplate, "VirtualMachineTemplate", blueprint);
            // Every machine gets the same owner, reservation and blueprint, so the instance limit
            // is the only thing that separates the two candidates.
            Func<string, VirtualMachine> machine = name =>
            {
                // A fixed expiry lets the test confirm that the joined machine takes on the
                // master's Expires value.
                var vm = new VirtualMachine { VirtualMachineID = Guid.NewGuid(), VirtualMachineName = name, Expires = new DateTime(2030, 1, 1) };
                setup.AddToVirtualMachines(vm);
                setup.SetLink(vm, "Owner", owner);
                setup.SetLink(vm, "HostReservation", reservation);
                setup.SetLink(vm, "VirtualMachineTemplate", blueprint);
                return vm;
            };
            var master = machine("master");
            var first = machine("web1");
            var second = machine("web2");
            // One SaveChanges writes all entities and links; nothing is stored until this call.
            setup.SaveChanges();

            // The template allows one instance: the first machine joins, the second is refused and left alone.
            var refused = Assert.Throws<InvalidOperationException>(() =>
                AppServiceHelpers.AddMachinesToAppService(NewContext(), master.VirtualMachineID, new[] { first.VirtualMachineID, second.VirtualMachineID }, 3, "DOMAIN\\owner", false));
            // The refusal message names the master machine in quotes.
            Assert.Contains("'master'", refused.Message);

            var check = NewContext();
            // ToList runs the query, then Single requires exactly one match.
            var joined = check.VirtualMachines.Where(vm => vm.VirtualMachineID == first.VirtualMachineID).ToList().Single();
            Assert.True(joined.IsComponent);
            Assert.Equal(master.VirtualMachineID, joined.ParentMachineID);
            Assert.Equal(master.Expires, joined.Expires);
            // Only the second candidate's IsComponent flag is read, proving that the refused
            // machine was not changed.
            Assert.False(check.VirtualMachines.Where(vm => vm.VirtualMachineID == second.VirtualMachineID).ToList().Single().IsComponent);
            var marker = check.VirtualMachineProperties.Where(p => p.VirtualMachine.VirtualMachineID == first.VirtualMachineID).ToList().Single();
            // Name and value are joined so that one comparison checks both parts of the marker
            // property.
            Assert.Equal(AppServiceConstants.AppServiceComponentWasAddedPropertyName + "=True", marker.PropertyName + "=" + marker.PropertyValue);
            // Expand loads both navigation properties in the same query so they are filled in.
            // Single proves that only one component row was created.
            var component = check.AppServiceComponents.Expand(c => c.AppServiceVirtualMachine).Expand(c => c.VirtualMachine).ToList().Single();
            Assert.Equal(master.VirtualMachineID, component.AppServiceVirtualMachine.VirtualMachineID);
            Assert.Equal(first.VirtualMachineID, component.VirtualMachine.VirtualMachineID);
            // Exactly one user log entry is expected: the join of web1. The refusal adds no log
            // row.
            var log = check.UserLogs.ToList().Single();
            // The log's Type is stored as a byte, so the enum is cast to match.
            Assert.Equal((byte)UserLogSeverity.Info, log.Type);
            Assert.Equal("Adding component from existing machine 'web1' to 'master'.", log.Message);
        }
    }
}
