namespace EvteTo.RaldaVik.Management.Agent.Configuration
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Represents the endpoints configuration of the management agent.
    /// </summary>
    public class ManagementEndpointConfigurationElement : ConfigurationElement
    {
        #region Fields
        /// <summary>
        /// Gets the address of the endpoint.
        /// </summary>
        private static ConfigurationProperty address = new ConfigurationProperty(
            "address",
            typeof(string),
            null,
            null,
            new CallbackValidator(
                type: typeof(string),
                callback: new ValidatorCallback(ValidateAddress)),
            ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);

        /// <summary>
        /// Gets the thumbprint of the endpoint.
        /// </summary>
        private static ConfigurationProperty thumbprint = new ConfigurationProperty(
            "thumbprint",
            typeof(string),
            null,
            null,
            new RegexStringValidator("([0-9a-fA-F]{2})+"),
            ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// Properties of the management agent configuration.
        /// </summary>
        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection()
        {
            address,
            thumbprint
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementEndpointConfigurationElement"/> class.
        /// </summary>
        public ManagementEndpointConfigurationElement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementEndpointConfigurationElement"/> class specifying the address and the thumbprint.
        /// </summary>
        /// <param name="address">The address of the endpoint.</param>
        /// <param name="thumbprint">The thumbprint of the endpoint.</param>
        public ManagementEndpointConfigurationElement(string address, string thumbprint)
        {
            // Address is the collection key, so two elements with the same address count as the
            // same entry.
            this.Address = address;
            this.Thumbprint = thumbprint;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the address of the endpoint.
        /// </summary>
        [ConfigurationProperty("address", IsKey = true, IsRequired = true)]
        [CallbackValidator(CallbackMethodName = "ValidateAddress")]
        public string Address
        {
            get
            {
                return (string)this[address];
            }

            set
            {
                // The validator runs when the value is assigned, so an address that is not
                // absolute https throws right here.
                this[address] = value;
            }
        }

        /// <summary>
        /// Gets or sets the thumbprint of the endpoint.
        /// </summary>
        [ConfigurationProperty("thumbprint", IsRequired = true)]
        [RegexStringValidator("([0-9a-fA-F]{2})+")]
        public string Thumbprint
        {
            get
            {
                return (string)this[thumbprint];
            }

            set
            {
                // The regex is not anchored, so any value containing at least one pair of hex
                // digits passes. For example, "zz0A" is accepted.
                this[thumbprint] = value;
            }
        }
        #endregion

        #region ConfigurationSection Overrides
        /// <summary>
        /// Gets the properties of the management agent configuration.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return properties;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Validates address configuration property.
        /// </summary>
        /// <param name="value">The address to validate.</param>
        public static void ValidateAddress(object value)
        {
            // The cast throws for a non-string value. A null value reaches TryCreate, which
            // returns false, so null is rejected with the Uri message.
            Uri addressUri;
            if (!Uri.TryCreate((string)value, UriKind.Absolute, out addressUri))
            {
                throw new ArgumentException("The address is not a valid Uri!");
            }

            if (!addressUri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The address should use 'https' scheme!");
            }
        }
        #endregion
    }
}
