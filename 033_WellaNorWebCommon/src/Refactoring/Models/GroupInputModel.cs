using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The fields every group input model shares: id, name, description and custom properties.
    /// </summary>
    public class GroupInputModel : ValidatableObject<GroupInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupInputModel"/> class.
        /// </summary>
        public GroupInputModel()
        {
            Properties = new List<CustomPropertyInputModel>();
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the group name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the custom properties of the group.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<CustomPropertyInputModel> Properties { get; set; }
    }
}
