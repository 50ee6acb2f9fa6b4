using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Input model for a host, also the base for the host and virtual host view models.
    /// </summary>
    public class HostInputModel : ValidatableObject <HostInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HostInputModel"/> class.
        /// </summary>
        public HostInputModel()
        {
            // A new host gets a fresh ID here, so the ID is set before the record is saved.
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostInputModel"/> class.
        /// </summary>
        /// <param name="host">Host to convert</param>
        internal HostInputModel(Host host)
        {
            this.Id = host.HostID;
            this.Name = host.HostName;
            this.Description = host.HostComments;
            // The stored machine type number is cast directly to the enum without range checks.
            this.HostMachineType = (MachineTypeT)host.MachineType;
            // Expects the host's property collection to be present; a null collection throws here.
            this.Properties = host.HostProperties.Select(prop => new CustomPropertyInputModel(prop)).ToList();
            // Runs after Properties is filled, since mapped properties in subclasses are read from
            // that list.
            CustomPropertyMapper.Hydrate(this);
        }

        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a virtual machine
        /// </summary>
        public MachineTypeT HostMachineType { get; set; }

        /// <summary>
        /// Gets or sets the properties
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<CustomPropertyInputModel> Properties { get; set; }
    }
}
