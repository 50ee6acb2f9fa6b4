using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// View model for <see cref="InterfaceType"/>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class InterfaceTypeViewModel : InterfaceTypeInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public InterfaceTypeViewModel()
        {
            // Nothing needed here
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InterfaceTypeViewModel"/> class.
        /// </summary>
        /// <param name="interfaceType">converts the management model's interface type object</param>
        internal InterfaceTypeViewModel(InterfaceType interfaceType) : base(interfaceType)
        {
        }
    }
}
