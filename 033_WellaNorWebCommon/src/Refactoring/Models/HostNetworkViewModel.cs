using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The view model for host networking
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class HostNetworkViewModel : HostNetworkInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public HostNetworkViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostNetworkViewModel"/> class.
        /// </summary>
        /// <param name="network">
        /// The network.
        /// </param>
        internal HostNetworkViewModel(HostNic network) : base(network)
        {
        }
    }
}
