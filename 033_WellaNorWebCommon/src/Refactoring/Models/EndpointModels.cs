using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for creating or updating a <see cref="ManagementEndpoint"/>.
	/// </summary>
	public class EndpointInputModel : ValidatableObject<EndpointInputModel>
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointInputModel"/> class.
        /// </summary>
        public EndpointInputModel()
        {
            // A new endpoint gets a fresh identifier, and Properties stays null until something
            // sets it.
            Id = Guid.NewGuid();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointInputModel"/> class.
        /// </summary>
        /// <param name="endpoint">The data source from which the model will be initialized.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal EndpointInputModel(ManagementEndpoint endpoint)
        {
            Id = endpoint.ManagementEndpointID;
            Name = endpoint.ManagementEndpointName;
            Description = endpoint.ManagementEndpointDescription;
            Address = endpoint.ManagementUri;
            // A missing credential or interface type maps to null rather than throwing, so
            // endpoints with neither can still be shown.
            CredentialId = endpoint.Credential == null ? (Guid?)null : endpoint.Credential.CredentialID;
            InterfaceTypeId = endpoint.InterfaceTypeInfo == null
                ? null
                : endpoint.InterfaceTypeInfo.InterfaceTypeId;

            // Properties is left null when the entity has none loaded; callers must handle null as
            // well as an empty list.
            if (endpoint.ManagementEndpointProperties != null)
            {
	            Properties = endpoint.ManagementEndpointProperties
		            .Select(prop => new CustomPropertyInputModel(prop))
		            .ToList();
            }
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the endpoint address.
        /// </summary>
        public virtual string Address { get; set; }

        /// <summary>
        /// Gets or sets the credential unique identifier.
        /// </summary>
        public Guid? CredentialId { get; set; }

        /// <summary>
        /// Gets or sets the interface type unique identifier.
        /// </summary>
        public string InterfaceTypeId { get; set; }

        /// <summary>
        /// Gets or sets the collection of custom properties.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<CustomPropertyInputModel> Properties { get; set; }
	}

	/// <summary>
	/// Provides a model object for details and display within a list of <see cref="ManagementEndpoint"/>.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
	public class EndpointViewModel : EndpointInputModel
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointViewModel"/> class.
        /// </summary>
        public EndpointViewModel() {}
        
        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointViewModel"/> class.
        /// </summary>
        /// <param name="endpoint">The data source from which the model will be initialized.</param>
        internal EndpointViewModel(ManagementEndpoint endpoint)
            : base(endpoint)
        {
            // The names follow the same null rule as the identifiers set by the base constructor.
            CredentialName = endpoint.Credential == null ? null : endpoint.Credential.CredentialName;
            InterfaceTypeName = endpoint.InterfaceTypeInfo == null ? null : endpoint.InterfaceTypeInfo.DisplayName;
        }

        /// <summary>
        /// Gets or sets the credential name.
        /// </summary>
		public string CredentialName { get; set; }

        /// <summary>
        /// Gets or sets the interface type name.
        /// </summary>
        public string InterfaceTypeName { get; set; }
	}

	/// <summary>
    /// Provides a model object for creating or updating a <see cref="ManagementEndpoint"/> for Amazon WS endpoint management.
	/// </summary>
    public class AmazonEndpointInputModel : EndpointInputModel
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="AmazonEndpointInputModel"/> class.
        /// </summary>
        public AmazonEndpointInputModel() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmazonEndpointInputModel"/> class.
        /// </summary>
        /// <param name="endpoint">The data source from which the model will be initialized.</param>
        internal AmazonEndpointInputModel(ManagementEndpoint endpoint)
            : base(endpoint)
        {
            // Hydrate runs after the base constructor has filled Properties, because it reads the
            // mapped custom properties into the proxy fields.
            CustomPropertyMapper.Hydrate(this);
            // A proxy counts as used only when both address and port are present; a
            // whitespace-only port is treated as missing.
            IsProxyServerUsed = !string.IsNullOrEmpty(ProxyAddress) && !string.IsNullOrWhiteSpace(ProxyPort);
        }

        /// <summary>
        /// Gets an empty endpoint address; sets the underlying endpoint address.
        /// </summary>
        public sealed override string Address
        {
            // The getter always returns an empty string, so the stored address is never shown or
            // posted back through this model.
            get { return string.Empty; }
            // The setter still writes the base value, so the stored address is kept on the model
            // even though it is never read back here.
            set { base.Address = value; }
        }

        /// <summary>
        /// Gets or sets the indication for whether the management endpoint is using a proxy web server.
        /// </summary>
        public bool IsProxyServerUsed { get; set; }

        /// <summary>
        /// Gets or sets the proxy server address that this endpoint is using.
        /// </summary>
        [CustomPropertyMapping("__Proxy.Address")]
        public string ProxyAddress { get; set; }

        /// <summary>
        /// Gets or sets the port number that the proxy server is bound to.
        /// </summary>
        [CustomPropertyMapping("__Proxy.Port")]
        public string ProxyPort { get; set; }

        /// <summary>
        /// Gets or sets the proxy server credential.
        /// </summary>
        [CustomPropertyMapping("__Proxy.CredentialId")]
        public Guid? ProxyCredentialId { get; set; }
	}

	/// <summary>
	/// Provides a model object for details and display within a list of <see cref="ManagementEndpoint"/> for Amazon WS endpoint management.
	/// </summary>
    public class AmazonEndpointViewModel : AmazonEndpointInputModel
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="AmazonEndpointViewModel"/> class.
        /// </summary>
        public AmazonEndpointViewModel() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="AmazonEndpointViewModel"/> class.
        /// </summary>
        /// <param name="endpoint">The data source from which the model will be initialized.</param>
        public AmazonEndpointViewModel(ManagementEndpoint endpoint)
            : base(endpoint) {}
	}

    /// <summary>
	/// Provides a model object for creating or updating a <see cref="ManagementEndpoint"/> for physical endpoint management.
	/// </summary>
	public class PhysicalEndpointInputModel : EndpointInputModel
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalEndpointInputModel"/> class.
        /// </summary>
        public PhysicalEndpointInputModel() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalEndpointInputModel"/> class.
        /// </summary>
        /// <param name="endpoint">The data source from which the model will be initialized.</param>
        internal PhysicalEndpointInputModel(ManagementEndpoint endpoint)
            : base(endpoint)
        {
            // Location fields stay null when the endpoint has no physical controller.
            var controller = endpoint.PhysicalController;
            if (controller == null)
            {
                return;
            }

            Datacenter = controller.DataCenter;
            Row = controller.Row;
            Rack = controller.Rack;
        }

        /// <summary>
        /// Gets or sets the data center.
        /// </summary>
        public string Datacenter { get; set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        public string Row { get; set; }

        /// <summary>
        /// Gets or sets the rack.
        /// </summary>
        public string Rack { get; set; }
	}

	/// <summary>
	/// Provides a model object for details and display within a list of <see cref="ManagementEndpoint"/> for physical endpoint management.
	/// </summary>
	public class PhysicalEndpointViewModel : PhysicalEndpointInputModel
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalEndpointViewModel"/> class.
        /// </summary>
        public PhysicalEndpointViewModel() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalEndpointViewModel"/> class.
        /// </summary>
        /// <param name="endpoint">The data source from which the model will be initialized.</param>
        internal PhysicalEndpointViewModel(ManagementEndpoint endpoint)
            : base(endpoint) {}
	}
}
