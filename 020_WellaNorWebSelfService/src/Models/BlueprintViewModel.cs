/*
 * Turns a blueprint, with its optional template and group, into one flat set of display values
 * such as name, group, cost range and icon.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Web;
    using WellaNor.Web.Common.Models;

    public class BlueprintViewModel
    {
        /// <summary>
        /// Leaves every property at its default, so Id is Guid.Empty and the nullable values are
        /// null.
        /// </summary>
        public BlueprintViewModel()
        {
        }

        public BlueprintViewModel(Blueprint blueprint)
        {
            var template = blueprint.Template;

            // With no template, Id, Name and Description keep their defaults; an AppServiceId of 0
            // marks a template that has no app service template.
            if (template != null)
            {
                this.Id = template.VirtualMachineTemplateID;
                this.Name = template.VirtualMachineTemplateName;
                this.Description = template.VirtualMachineTemplateDescription;
                this.AppServiceId = template.AppServiceTemplate == null ? 0 : template.AppServiceTemplate.Id;
            }

            var group = blueprint.Group;

            // With no group, both Group and GroupId stay null.
            if (group != null)
            {
                this.Group = group.GroupName;
                this.GroupId = group.GroupID;
            }

            // Cost is a display string, while MinCost and MaxCost are nullable numbers; all three
            // are copied as they are.
            this.Cost = blueprint.Cost;
            this.MinCost = blueprint.MinCost;
            this.MaxCost = blueprint.MaxCost;
            this.MachineType = blueprint.MachineType;
            this.DisplayIconId = blueprint.DisplayIconId;
            this.IsAvailableForUse = blueprint.IsAvailableForUse;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string MachineType { get; set; }

        public string Description { get; set; }

        public Guid DisplayIconId { get; set; }

        public string Group { get; set; }

        public Guid? GroupId { get; set; }

        public int AppServiceId { get; set; }

        public string Cost { get; set; }

        public decimal? MinCost { get; set; }

        public decimal? MaxCost { get; set; }

        public bool IsAvailableForUse { get; set; }
    }
}
