using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The input model for network profiles
    /// </summary>
    public class NetworkProfileInputModel : ValidatableObject<NetworkProfileInputModel>
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public NetworkProfileInputModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkProfileInputModel"/> class.
        /// </summary>
        /// <param name="networkProfile">
        /// The network profile.
        /// </param>
        internal NetworkProfileInputModel(StaticIPv4NetworkProfile networkProfile)
        {
            // Only ID and name are copied from the network profile record.
            this.Id = networkProfile.ID;
            this.Name = networkProfile.StaticIPv4NetworkProfileName;
        }

        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }
    }
}
