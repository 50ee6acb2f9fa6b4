using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Input model for the host network
    /// </summary>
    public class HostNetworkInputModel : ValidatableObject<HostNetworkInputModel>
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public HostNetworkInputModel()
        {
            // Nothing needed here yet
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostNetworkInputModel"/> class,
        /// converting the management model objects
        /// </summary>
        /// <param name="network">
        /// The network.
        /// </param>
        internal HostNetworkInputModel(HostNic network)
        {
            // Only ID, name and host link are copied from the network record.
            this.Id = network.HostNicID;
            this.Name = network.HostNicName;
            // HostId stays null when the network's host is not loaded.
            if(network.Host != null)
            {
                this.HostId = network.Host.HostID;
            }
        }

        /// <summary>
        /// Gets or sets the host id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the host id
        /// </summary>
        public Guid? HostId { get; set; }
    }
}
