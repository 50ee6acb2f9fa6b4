/*
 * Works out how many more instances of one component template can be added to an app service
 * machine, given the caller's reservations and an optional limit on free machines. The constructor
 * does all the work once and copies the results into settable properties. NumberToAdd is left for
 * the caller or model binding to fill. The parameterless constructor leaves every count at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
    public class AppServiceComponentTemplateModel
    {
        public AppServiceComponentTemplateModel()
        {
        }

        public AppServiceComponentTemplateModel(AppServiceComponentTemplate componentTemplate, VirtualMachine appServiceMachine,
            IEnumerable<BaseReservation> reservations, int? availableMachines)
        {
            // Materializes the sequence once, because it may be enumerated twice below.
            IList<BaseReservation> reservationsList = reservations as IList<BaseReservation> ?? reservations.ToList();

            bool isCompatibleReservation =
                reservationsList.Any(br => (int)br.MachineType == componentTemplate.VirtualMachineTemplate.MachineType);

            // When the template names a host reservation policy, a matching machine type is not
            // enough: some reservation must also carry a policy with the same id.
            if (isCompatibleReservation && componentTemplate.VirtualMachineTemplate.HostReservationPolicy != null)
            {
                isCompatibleReservation = reservationsList.Any(
                    hr => (int)hr.MachineType == componentTemplate.VirtualMachineTemplate.MachineType
                        && hr.HostReservationPolicy != null && hr.HostReservationPolicy.id == componentTemplate.VirtualMachineTemplate.HostReservationPolicy.id);
            }

            var existingComponentsCount = appServiceMachine.Components.Where(c => c.AppServiceComponentTemplate.Id == componentTemplate.Id).Count();
            int availableComponents = 0;
            // Without a compatible reservation nothing can be added, so the count stays 0 whatever
            // the limits are.
            if (isCompatibleReservation)
            {
                // Example: a maximum of 5 with 2 existing gives 3; with no maximum, a minimum of 4
                // with 6 existing gives max(0, -2) = 0. An availableMachines of 1 then cuts 3 down
                // to 1.
                availableComponents = componentTemplate.MaximumInstances != null
                    ? Math.Max(0, componentTemplate.MaximumInstances.Value - existingComponentsCount)
                    : Math.Max(0, componentTemplate.MinimumInstances - existingComponentsCount);

                if (availableMachines != null)
                {
                    availableComponents = Math.Min(availableComponents, availableMachines.Value);
                }
            }

            Id = componentTemplate.Id;
            Name = componentTemplate.Name;
            MaximumComponentsCount = componentTemplate.MaximumInstances;
            ExistingComponentsCount = existingComponentsCount;
            AvailableComponentsCount = availableComponents;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public int ExistingComponentsCount { get; set; }

        public int? MaximumComponentsCount { get; set; }

        public int AvailableComponentsCount { get; set; }

        public int NumberToAdd { get; set; }
    }
}
