using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Input model for <see cref="InterfaceType"/>
    /// </summary>
    public class InterfaceTypeInputModel : ValidatableObject<InterfaceTypeInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InterfaceTypeInputModel"/> class.
        /// </summary>
        public InterfaceTypeInputModel()
        {
            // Nothing needed
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InterfaceTypeInputModel"/> class.
        /// </summary>
        /// <param name="interfaceType">The interface type object from the management model</param>
        internal InterfaceTypeInputModel(InterfaceType interfaceType)
        {
            this.Id = interfaceType.InterfaceTypeId;
            this.Name = interfaceType.DisplayName;
            // The stored endpoint type number is cast directly to the enum without range checks.
            this.EndpointType = (EndpointTypeT)interfaceType.EndpointType;
        }

        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the endpoint type
        /// </summary>
        public EndpointTypeT EndpointType { get; set; }
    }
}
