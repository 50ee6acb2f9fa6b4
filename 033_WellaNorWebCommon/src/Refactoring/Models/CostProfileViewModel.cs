using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Provides a model object for details and display within a list of <see cref="CostProfile"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class CostProfileViewModel : CostProfileInputModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CostProfileViewModel"/> class.
        /// </summary>
        public CostProfileViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CostProfileViewModel"/> class.
        /// </summary>
        /// <param name="costProfile">The data source from which the model will be initialized.</param>
        internal CostProfileViewModel(CostProfile costProfile)
            : base(costProfile)
        {
            // HostCount stays null rather than 0 when no host uses the profile, so the view can
            // show a blank instead of zero.
            if (costProfile.Hosts.Any())
            {
                HostCount = costProfile.Hosts.Count();
            }

            // PhysicalMachineCount follows the same rule: null when the profile has no physical
            // machines.
            if (costProfile.PhysicalMachines.Any())
            {
                PhysicalMachineCount = costProfile.PhysicalMachines.Count();
            }
        }

        /// <summary>
        /// Gets the number of hosts using this Cloud Cost Profile.
        /// </summary>
        public int? HostCount { get; private set; }
        
        /// <summary>
        /// Gets the number of physical machines using this Cloud Cost Profile.
        /// </summary>
        public int? PhysicalMachineCount { get; private set; }
    }
}
