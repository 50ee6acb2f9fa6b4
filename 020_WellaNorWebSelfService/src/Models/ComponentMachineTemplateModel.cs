/*
 * Describes one component machine template within an app service request: its instance limits, its
 * icon and the machine request that goes with it. The derived properties read through
 * NewComponentMachineRequest and its MachineRequest, and fall back to the minimum count or an
 * empty string when either is missing.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Linq;
    using System.Web;
    using WellaNor.ManagementModel;
    using System.Globalization;

    public class ComponentMachineTemplateModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int MinimumInstances { get; set; }

        public int? MaximumInstances { get; set; }

        /// <summary>
        /// Upper bound on the instances offered for this component, combining the template maximum
        /// with the request's own machine limit.
        /// </summary>
        public int AllowedMaximumInstances
        {
            get
            {
                // Without a template maximum or a machine request, the bound falls back to
                // MinimumInstances, so only the minimum can be chosen.
                if (this.MaximumInstances != null && this.NewComponentMachineRequest != null && this.NewComponentMachineRequest.MachineRequest != null)
                {
                    var maxNumberOfMachines = this.NewComponentMachineRequest.MachineRequest.MaxNumberOfMachines == null
                                                  ? (int?)null
                                                  : (int)this.NewComponentMachineRequest.MachineRequest.MaxNumberOfMachines;

                    // The smaller limit wins: MaximumInstances 5 with MaxNumberOfMachines 3 gives
                    // 3, and with no MaxNumberOfMachines it gives 5.
                    return maxNumberOfMachines == null ? this.MaximumInstances.Value : Math.Min(this.MaximumInstances.Value, (int)maxNumberOfMachines);
                }

                return this.MinimumInstances;
            }
        }

        public Guid DisplayIconId { get; set; }

        public NewRequestModel NewComponentMachineRequest { get; set; }

        public string DisplayMatchingPolicyCpu
        {
            get
            {
                if (this.NewComponentMachineRequest == null ||
                    this.NewComponentMachineRequest.MachineRequest == null ||
                    string.IsNullOrEmpty(this.NewComponentMachineRequest.MachineRequest.MatchingPolicyCpu))
                {
                    return string.Empty;
                }

                // Wraps the policy in parentheses, so a policy text X shows as (X); an empty
                // string means there is no CPU policy.
                return string.Format(CultureInfo.CurrentCulture, "({0})", this.NewComponentMachineRequest.MachineRequest.MatchingPolicyCpu);
            }
        }

        public string DisplayMatchingPolicyMemory
        {
            get
            {
                if (this.NewComponentMachineRequest == null ||
                    this.NewComponentMachineRequest.MachineRequest == null ||
                    string.IsNullOrEmpty(this.NewComponentMachineRequest.MachineRequest.MatchingPolicyMemory))
                {
                    return string.Empty;
                }

                return string.Format(CultureInfo.CurrentCulture, "({0})", this.NewComponentMachineRequest.MachineRequest.MatchingPolicyMemory);
            }
        }

        public bool HasMatchingPolicy
        {
            get
            {
                // True when either the CPU or the memory policy has text.
                return !(string.IsNullOrEmpty(this.DisplayMatchingPolicyCpu) &&
                    string.IsNullOrEmpty(this.DisplayMatchingPolicyMemory));
            }
        }
    }
}
