using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// An input model for enterprise administration groups
    /// </summary>
    public class EnterpriseGroupInputModel : GroupInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public EnterpriseGroupInputModel()
        {
            // Both lists start empty so a new form never binds to null collections.
            this.HostIds = new List<Guid>();
            this.Administrators = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterpriseGroupInputModel"/> class, converting the
        /// management model object into the model object
        /// </summary>
        /// <param name="group">
        /// The group to convert from.
        /// </param>
        /// <param name="groupAdministrators">
        /// The group Administrators.
        /// </param>
        internal EnterpriseGroupInputModel(EnterpriseAdminGroup group, IList<string> groupAdministrators)
        {
            this.Id = group.EnterpriseAdminID;
            this.Name = group.AdminName;
            this.Description = group.AdminDescription;
            // A group with no hosts loaded gets an empty ID list rather than null.
            this.HostIds = group.Hosts != null ? group.Hosts.Select(h => h.HostID).ToList() : new List<Guid>();
            // The caller's administrator list is stored as is and may be null.
            this.Administrators = groupAdministrators;
        }

        /// <summary>
        /// Gets or sets IDs of the hosts assigned.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<Guid> HostIds { get; set; }

        /// <summary>
        /// Gets or sets the Administrators.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<string> Administrators { get; set; }
    }
}
