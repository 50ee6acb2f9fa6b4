using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Input model for an approval group, built from a provisioning group record and its list of
    /// approvers.
    /// </summary>
    public class ApprovalGroupInputModel : GroupInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public ApprovalGroupInputModel()
        {
            // Starts with an empty approver list so a bound form never sees null; role delegates
            // are left null here.
            this.Approvers = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalGroupInputModel"/> class, converting the
        /// management model objects to the more simple model
        /// </summary>
        /// <param name="group">
        /// The provisioning group.
        /// </param>
        /// <param name="approvers">
        /// The approvers.
        /// </param>
        internal ApprovalGroupInputModel(ProvisioningGroup group, IList<string> approvers)
        {
            this.Id = group.GroupID;
            this.Name = group.GroupName;
            this.Description = group.GroupDescription;
            this.EmailAddress = group.AdministratorEmail;
            // The caller's list is stored as is, not copied.
            this.Approvers = approvers;
            // Expects the group's property collection to be present; a null collection throws
            // here.
            this.Properties = group.ProvisioningGroupProperties.Select(prop => new CustomPropertyInputModel(prop)).ToList();
        }

        /// <summary>
        /// Gets or sets the email address
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the approvers.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<string> Approvers { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="RoleDelegate">RoleDelegate</see> objects that people in this 
        /// approval group have to others. 
        /// <seealso cref="RoleDelegationInputModel"/>
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<RoleDelegationInputModel> RoleDelegates { get; set; }
    }
}
