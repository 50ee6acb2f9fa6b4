using System.Collections.Generic;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Represents the view model of a group used for approvals
    /// </summary>
    public class ApprovalGroupViewModel : ApprovalGroupInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public ApprovalGroupViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalGroupViewModel"/> class, mapping the
        /// management model objects into the new, simpler model
        /// </summary>
        /// <param name="group">
        /// The provisioning group.
        /// </param>
        /// <param name="approvers">
        /// The approvers.
        /// </param>
        internal ApprovalGroupViewModel(ProvisioningGroup group, IList<string> approvers) : base(group, approvers)
        {
            // The nullable flags are cast straight to the enum; no flags gives the zero value.
            this.ApprovalGroupTypes = (ApprovalGroupTypes)(group.Flags ?? 0);
        }

        /// <summary>
        /// Gets or sets the approval group type assigned to this approval group.
        /// </summary>
        public ApprovalGroupTypes ApprovalGroupTypes { get; set; }
    }
}
