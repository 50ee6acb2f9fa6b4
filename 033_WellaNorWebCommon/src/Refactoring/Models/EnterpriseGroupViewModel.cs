using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The view model for an enterprise administration group
    /// </summary>
    public class EnterpriseGroupViewModel : EnterpriseGroupInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public EnterpriseGroupViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterpriseGroupViewModel"/> class that is converted
        /// from the management model to the simpler model objects
        /// </summary>
        /// <param name="group">
        /// The group.
        /// </param>
        /// <param name="groupAdministrators">
        /// The group administrators.
        /// </param>
        internal EnterpriseGroupViewModel(EnterpriseAdminGroup group, IList<string> groupAdministrators)
            : base(group, groupAdministrators)
        {
            // Names are sorted for display; a group with no hosts loaded gets an empty list.
            this.HostNames = group.Hosts != null ? (from h in @group.Hosts
                                                   select h.HostName).OrderBy(n=>n).ToList() : new List<string>();
        }

        /// <summary>
        /// Gets or sets the host names of the host assigned to the group
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<string> HostNames { get; set; }
    }
}
