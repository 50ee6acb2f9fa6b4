/*
 * Checks which source GetPropertyHierarchically picks when the machine, its reservation, its
 * endpoint and its template hold the same property name. It also checks that names match
 * regardless of case.
 */
using Xunit;

namespace WellaNor.ManagementModel.Tests
{
    public class VirtualMachineTests
    {
        [Fact]
        public void PropertyLookupTakesTheMostAuthoritativeSourceIgnoringCase()
        {
            // Every navigation object is created so that each source has a property collection to
            // hold its entry.
            var machine = new VirtualMachine
            {
                Host = new Host { ManagementEndpoint = new ManagementEndpoint() },
                HostReservation = new HostReservation { ProvisioningGroup = new ProvisioningGroup() },
                VirtualMachineTemplate = new VirtualMachineTemplate(),
            };
            var builtin = new VirtualMachineProperty { PropertyName = "Approval.Policy.Name", PropertyValue = "machine", IsRuntime = true };
            machine.VirtualMachineProperties.Add(builtin);
            machine.HostReservation.HostReservationProperties.Add(new HostReservationProperty { PropertyName = "approval.policy.name", PropertyValue = "reservation" });
            machine.Host.ManagementEndpoint.ManagementEndpointProperties.Add(new ManagementEndpointProperty { Name = "Vrm.Site", Value = "endpoint" });
            machine.VirtualMachineTemplate.VirtualMachineTemplateProperties.Add(new VirtualMachineTemplateProperty { PropertyName = "Vrm.Site", PropertyValue = "blueprint" });

            // A runtime machine property wins over the reservation's entry even though the two
            // names differ in case. For Vrm.Site the endpoint wins over the template. An unknown
            // name gives null.
            Assert.Equal("machine", machine.GetPropertyHierarchically("APPROVAL.POLICY.NAME").PropertyValue);
            Assert.Equal("endpoint", machine.GetPropertyHierarchically("vrm.site").PropertyValue);
            Assert.Null(machine.GetPropertyHierarchically("Missing"));

            // A machine property that is not a runtime one yields to every other source.
            builtin.IsRuntime = false;
            Assert.Equal("reservation", machine.GetPropertyHierarchically("Approval.Policy.Name").PropertyValue);
        }
    }
}
