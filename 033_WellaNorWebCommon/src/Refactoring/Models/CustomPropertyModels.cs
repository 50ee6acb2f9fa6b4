using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for creating or updating a <see cref="VirtualMachineProperty"/> or <see cref="HostProperty"/>.
	/// </summary>
	public class CustomPropertyInputModel : ValidatableObject<CustomPropertyInputModel>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomPropertyInputModel"/> class.
		/// </summary>
		public CustomPropertyInputModel()
		{
		    // A new property gets a random UniqueId so unsaved rows can be told apart before they
		    // have a data-level Id.
		    UniqueId = Guid.NewGuid();
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyInputModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        internal CustomPropertyInputModel(VirtualMachineProperty property)
        {
            Id = property.Id;
            // The entity has no object-level GUID here, so UniqueId is regenerated on every load
            // and must not be used to match a row across requests.
            UniqueId = Guid.NewGuid();
            Name = property.PropertyName;
            Value = property.PropertyValue;
            IsEncrypted = property.IsEncrypted;
            IsRuntime = property.IsRuntime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyInputModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        internal CustomPropertyInputModel(VirtualMachineTemplateProperty property)
        {
            Id = property.Id;
            // Same rule as the other property types: UniqueId is fresh on each load and only the
            // int Id identifies the stored row.
            UniqueId = Guid.NewGuid();
            Name = property.PropertyName;
            Value = property.PropertyValue;
            IsEncrypted = property.IsEncrypted;
            IsRuntime = property.IsRuntime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyInputModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        internal CustomPropertyInputModel(HostProperty property)
        {
            Id = property.Id;
            // Host properties also get a fresh UniqueId per load; match stored rows by Id.
            UniqueId = Guid.NewGuid();
            Name = property.PropertyName;
            Value = property.PropertyValue;
            IsEncrypted = property.IsEncrypted;
            IsRuntime = property.IsRuntime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyInputModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        internal CustomPropertyInputModel(HostReservationProperty property)
        {
            Id = property.Id;
            // Host reservation properties also get a fresh UniqueId per load; match stored rows by
            // Id.
            UniqueId = Guid.NewGuid();
            Name = property.PropertyName;
            Value = property.PropertyValue;
            IsEncrypted = property.IsEncrypted;
            IsRuntime = property.IsRuntime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyInputModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        internal CustomPropertyInputModel(ProvisioningGroupProperty property)
        {
            Id = property.Id;
            // Group properties also get a fresh UniqueId per load; match stored rows by Id.
            UniqueId = Guid.NewGuid();
            Name = property.PropertyName;
            Value = property.PropertyValue;
            IsEncrypted = property.IsEncrypted;
            IsRuntime = property.IsRuntime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyInputModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        internal CustomPropertyInputModel(ManagementEndpointProperty property)
        {
            Id = property.Id;
            // Only endpoint properties carry a stored GUID, so their UniqueId stays the same
            // across loads.
            UniqueId = property.ManagementEndpointPropertyID;
            // Endpoint properties use Name and Value rather than PropertyName and PropertyValue.
            Name = property.Name;
            Value = property.Value;
            IsEncrypted = property.IsEncrypted;
            IsRuntime = property.IsRuntime;
        }

        /// <summary>
        /// Gets or sets the unique data-level identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the unique object-level identifier.
        /// </summary>
        public Guid UniqueId { get; set; }

        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        public string Value { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the property value is encrypted.
		/// </summary>
		public bool IsEncrypted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the property value is runtime controllable.
        /// </summary>
        public bool IsRuntime { get; set; }
	}

	/// <summary>
	/// Provides a model object for details and display within a list of <see cref="VirtualMachineProperty"/> or <see cref="HostProperty"/>
	/// objects.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
	public class CustomPropertyViewModel : CustomPropertyInputModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomPropertyViewModel"/> class.
		/// </summary>
		public CustomPropertyViewModel()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomPropertyViewModel"/> class.
		/// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        public CustomPropertyViewModel(VirtualMachineProperty property)
            : base(property) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyViewModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        public CustomPropertyViewModel(VirtualMachineTemplateProperty property)
            : base(property) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyViewModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        public CustomPropertyViewModel(HostProperty property)
            : base(property) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyViewModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        public CustomPropertyViewModel(HostReservationProperty property)
            : base(property) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyViewModel"/> class.
        /// </summary>
        /// <param name="property">The data source from which the model will be initialized.</param>
        public CustomPropertyViewModel(ProvisioningGroupProperty property)
            : base(property) { }
    }
}
