using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The view model for network profiles
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class NetworkProfileViewModel : NetworkProfileInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public NetworkProfileViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkProfileViewModel"/> class.
        /// </summary>
        /// <param name="networkProfile">
        /// The network profile.
        /// </param>
        internal NetworkProfileViewModel(StaticIPv4NetworkProfile networkProfile)
            : base(networkProfile)
        {
        }
    }
}
