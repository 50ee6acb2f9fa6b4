using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Input model for the virtual host model object
    /// </summary>
    public class VirtualHostInputModel : HostInputModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualHostInputModel"/> class.
        /// </summary>
        public VirtualHostInputModel()
        {
            // A new virtual host is always a VM host.
            this.HostMachineType = MachineTypeT.Virtual;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualHostInputModel"/> class.
        /// Adds various other virtual host information to the model
        /// </summary>
        /// <param name="host">The host from the management model</param>
        internal VirtualHostInputModel(Host host)
            : base(host)
        {
            // Both IDs stay null when the related record is not loaded.
            this.CostProfileId = host.CostProfile == null ? (Guid?)null : host.CostProfile.CostProfileID;
            this.AgentId = host.Agent == null ? (Guid?)null : host.Agent.AgentID;
            // Expects the host's storage collection to be present; a null collection throws here.
            this.HostStorages =
                host.HostToStorages.Select(storage => new HostStorageInputModel(storage)).ToList();
        }

        /// <summary>
        /// Gets or sets the host's cost profile
        /// </summary>
        public Guid? CostProfileId { get; set; }

        /// <summary>
        /// Gets or sets the agent the host uses
        /// </summary>
        public Guid? AgentId { get; set; }

        /// <summary>
        /// Gets or sets the storages associated with the host
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<HostStorageInputModel> HostStorages { get; set; }

        /// <summary>
        /// Gets or sets the location as a custom property
        /// </summary>
        [CustomPropertyMapping("Vrm.DataCenter.Location")]
        public string Location { get; set; }
    }
}
