/*
 * Gathers the inputs for requesting a new app service: the template and group, owner, lease,
 * reason, cost, and one component model per component machine template. Two derived properties
 * decide whether the properties tab shows and which provision-into choices are offered.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.ManagementModel.Common.Enums;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Utilities;

    public class NewAppServiceRequestModel
    {
        public int AppServiceId { get; set; }

        public Guid TemplateId { get; set; }

        public Guid GroupId { get; set; }

        public string Owner { get; set; }

        public RequestedAllocationType ProvisionInto { get; set; }
        public int LeaseInDays { get; set; }

        public SliderEditRow LeaseDaysRow { get; set; }

        public string ReasonForRequest { get; set; }

        public string Description { get; set; }

        public decimal AppServiceCost { get; set; }

        public NewRequestModel NewAppServiceRequest { get; set; }

        [SessionPropertyBind]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "List<T> is acceptable since this is only being used as a view model for the MVC framework.")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "List<T> is acceptable since this is only being used as a view model for the MVC framework.")]
        public List<ComponentMachineTemplateModel> ComponentMachineTemplateModels { get; set; }

        public string RequestInstructions { get; set; }

        public bool IsPropertyTabVisible
        {
            get
            {
                // The tab shows when at least one component's request has editable custom
                // properties visible or carries one or more dynamic properties.
                // ComponentMachineTemplateModels, each NewComponentMachineRequest and its
                // NewRequestDynamicProperties must all be set before this is read.
                var arePropertiesVisible = (from componentModels in ComponentMachineTemplateModels
                                            where componentModels.NewComponentMachineRequest.IsEditableCustomPropertiesVisible
                                                || componentModels.NewComponentMachineRequest.NewRequestDynamicProperties.DynamicEditableCustomProperties.Count > 0
                                            select componentModels).Any();

                return arePropertiesVisible;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public IEnumerable<RequestedAllocationType> AvailableProvisionIntoValues
        {
            get
            {
                // Offers every RequestedAllocationType value, sorted by its display text rather
                // than by its numeric value.
                return Enum.GetValues(typeof (RequestedAllocationType)).Cast<RequestedAllocationType>().OrderBy(p => p.GetDisplayString());
            }
        }
    }
}
