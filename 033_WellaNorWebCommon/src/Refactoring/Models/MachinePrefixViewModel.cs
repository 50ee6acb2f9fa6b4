/*
 * Exposes the machine prefix input model as a view model; both constructors defer entirely to the
 * base class and add no members.
 */
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class MachinePrefixViewModel : MachinePrefixInputModel
    {
        /// <summary>
        /// The base constructor still assigns a freshly generated Guid as the Id.
        /// </summary>
        public MachinePrefixViewModel()
        {
        }

        public MachinePrefixViewModel(HostNamePrefix prefix)
            : base(prefix)
        {
        }
    }
}
