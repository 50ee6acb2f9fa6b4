/*
 * View models for groups: a group paired with its manager names, plus a provisioning-group variant
 * that also carries approval delegations.
 */
using System.Collections.Generic;
using System.Web;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
    public class AppAdminGroup
    {
        public string DisplayName { get; set; }
        public string RoleName { get; set; }
        public string Description { get; set; }
        public bool IncludesEveryone { get; set; }
        public virtual IEnumerable<string> Members { get; set; }
    }

    public class BaseGroupView<TGroup>
    {
        public virtual TGroup Group { get; set; }
        public virtual IEnumerable<string> GroupManagers { get; set; }
    }

    public class ApprovalGroupView : BaseGroupView<ProvisioningGroup>
    {
        /// <summary>
        /// Starts with an empty delegation list; the setter is private, so callers add entries to
        /// this list rather than replace it.
        /// </summary>
        public ApprovalGroupView()
        {
            ApprovalDelegates = new List<RoleDelegation>();
        }

        public IList<RoleDelegation> ApprovalDelegates { get; private set; }
    }
}
