namespace EvteTo.RaldaVik.Management.Agent.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using EvteTo.Cafe;
    using EvteTo.Cafe.ManagementEndpointTypes;

    /// <summary>
    /// Settings section for the agent. The static property objects below define the schema, and the
    /// attributes on the public properties repeat the same names, defaults and validators.
    /// </summary>
    public class ManagementAgentConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// These two limits are shared by the TimeSpanValidator on the property and by the
        /// attribute strings "0:0:5" and "24:0:0", so all three must change together.
        /// </summary>
        public static readonly TimeSpan MinimumPollingInterval = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan MaximumPollingInterval = TimeSpan.FromHours(24);

        #region Properties
        /// <summary>
        /// Gets the identifier of the agent.
        /// </summary>
        private static ConfigurationProperty id = new ConfigurationProperty(
            "id",
            typeof(string),
            null,
            null,
            new CallbackValidator(
                type: typeof(string),
                callback: new ValidatorCallback(ValidateId)),
            ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// Gets the SMBios UUID of the machine where agent is running.
        /// </summary>
        private static ConfigurationProperty machineUuid = new ConfigurationProperty(
            "machineUuid",
            typeof(string),
            null,
            null,
            null,
            ConfigurationPropertyOptions.None);

        /// <summary>
        /// Gets the polling interval for the agent.
        /// </summary>
        private static ConfigurationProperty pollingInterval = new ConfigurationProperty(
            "pollingInterval",
            typeof(TimeSpan),
            new TimeSpan(0, 0, 5),
            null,
            new TimeSpanValidator(MinimumPollingInterval, MaximumPollingInterval),
            ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// Gets the management endpoint information.
        /// </summary>
        private static ConfigurationProperty managementEndpoints = new ConfigurationProperty(
            "managementEndpoints",
            typeof(ManagementEndpointConfigurationElementCollection),
            null,
            null,
            new CallbackValidator(
                type: typeof(ManagementEndpointConfigurationElementCollection),
                callback: new ValidatorCallback(ValidateManagementEndpoints)),
            ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// Gets the alternative endpoint information.
        /// </summary>
        private static ConfigurationProperty alternativeEndpoint = new ConfigurationProperty(
            "alternativeEndpoint",
            typeof(ManagementEndpointConfigurationElement),
            null,
            null,
            null,
            ConfigurationPropertyOptions.None);

        /// <summary>
        /// Gets the last command id the management agent has executed.
        /// </summary>
        private static ConfigurationProperty lastCommandId = new ConfigurationProperty(
            "lastCommandId",
            typeof(string),
            null,
            null,
            new CallbackValidator(
                type: typeof(string),
                callback: new ValidatorCallback(ValidateLastCommandId)),
            ConfigurationPropertyOptions.None);

        /// <summary>
        /// Gets the last command restart status.
        /// </summary>
        private static ConfigurationProperty lastCommandRestartStatus = new ConfigurationProperty(
            "lastCommandRestartStatus",
            typeof(string),
            null,
            null,
            new CallbackValidator(
                type: typeof(string),
                callback: new ValidatorCallback(ValidateLastCommandRestartStatus)),
            ConfigurationPropertyOptions.None);

        /// <summary>
        /// Properties of the management agent configuration.
        /// </summary>
        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection()
        {
            id,
            lastCommandId,
            lastCommandRestartStatus,
            machineUuid,
            pollingInterval,
            managementEndpoints,
            alternativeEndpoint
        };

        /// <summary>
        /// Gets the management endpoints configuration collection.
        /// </summary>
        [ConfigurationProperty("managementEndpoints", IsRequired = true)]
        [CallbackValidator(CallbackMethodName = "ValidateManagementEndpoints")]
        public ManagementEndpointConfigurationElementCollection ManagementEndpoints
        {
            get
            {
                // Endpoint validation throws when the collection is empty, so a loaded section
                // always holds at least one endpoint.
                return (ManagementEndpointConfigurationElementCollection)this[managementEndpoints];
            }
        }

        /// <summary>
        /// Gets the alternative endpoint information.
        /// </summary>
        [ConfigurationProperty("alternativeEndpoint", IsRequired = false)]
        public ManagementEndpointConfigurationElement AlternativeEndpoint
        {
            get
            {
                // When the alternativeEndpoint element is absent, callers have to check the
                // address for empty before using it.
                return (ManagementEndpointConfigurationElement)this[alternativeEndpoint];
            }
        }

        /// <summary>
        /// Gets or sets the identifier of the agent.
        /// </summary>
        [ConfigurationProperty("id", IsRequired = true)]
        [CallbackValidator(CallbackMethodName = "ValidateId")]
        public string Id
        {
            get
            {
                // Validation requires the id to parse as a GUID, so a missing or malformed id
                // makes the section fail to load.
                return (string)this[id];
            }

            set
            {
                this[id] = value;
            }
        }

        /// <summary>
        /// Gets or sets the SMBios UUID of the machine where agent is running.
        /// </summary>
        [ConfigurationProperty("machineUuid", IsRequired = false)]
        public string MachineUuid
        {
            get
            {
                // This value may be empty; the settings service then fills it from the machine's
                // hardware UUID and saves it.
                return (string)this[machineUuid];
            }

            set
            {
                this[machineUuid] = value;
            }
        }

        /// <summary>
        /// Gets or sets the polling interval for the agent.
        /// </summary>
        [ConfigurationProperty("pollingInterval", DefaultValue = "0:0:5", IsRequired = true)]
        [TimeSpanValidator(MinValueString = "0:0:5", MaxValueString = "24:0:0")]
        public TimeSpan PollingInterval
        {
            get
            {
                // Range is 5 seconds to 24 hours inclusive. The default is 5 seconds, the same as
                // the minimum.
                return (TimeSpan)this[pollingInterval];
            }

            set
            {
                this[pollingInterval] = value;
            }
        }

        /// <summary>
        /// Gets or sets the last command id of the commands the management agent has executed.
        /// </summary>
        [ConfigurationProperty("lastCommandId", IsRequired = false)]
        [CallbackValidator(CallbackMethodName = "ValidateLastCommandId")]
        public string LastCommandId
        {
            get
            {
                // Empty or whitespace is allowed and means no command is recorded; any other value
                // must be a GUID.
                return (string)this[lastCommandId];
            }

            set
            {
                this[lastCommandId] = value;
            }
        }

        /// <summary>
        /// Gets or sets the last command restart status of the commands the management agent has executed.
        /// </summary>
        [ConfigurationProperty("lastCommandRestartStatus", IsRequired = false)]
        [CallbackValidator(CallbackMethodName = "ValidateLastCommandRestartStatus")]
        public Nullable<CommandStatus> LastCommandRestartStatus
        {
            get
            {
                var state = (string)this[lastCommandRestartStatus];
                // The enum name is stored as text, and blank text is read back as null. Enum.Parse
                // is case-sensitive here, while the validator's TryParse is also case-sensitive,
                // so the two agree.
                return string.IsNullOrWhiteSpace(state) ? null : (Nullable<CommandStatus>)Enum.Parse(typeof(CommandStatus), state);
            }

            set
            {
                if (value.HasValue)
                {
                    // Storing the enum's name keeps the file readable and round-trips through
                    // Enum.Parse in the getter.
                    this[lastCommandRestartStatus] = Enum.GetName(typeof(CommandStatus), value);
                }
                else
                {
                    // Setting null makes the property read back as null, which clears the restart
                    // state.
                    this[lastCommandRestartStatus] = null;
                }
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
                // The shared static collection is returned, so every instance uses the same
                // schema.
                return properties;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Validates management enpoints configuration property.
        /// </summary>
        /// <param name="value">The management enpoints to validate.</param>
        private static void ValidateManagementEndpoints(object value)
        {
            // The value is cast with "as", so any type other than a collection causes a
            // NullReferenceException here instead of an ArgumentException.
            if ((value as ConfigurationElementCollection).Count == 0)
            {
                throw new ArgumentException(ManagementAgentResources.ConfigurationManagementEndpointsEmptyMessage);
            }
        }

        /// <summary>
        /// Validates the agent identifer configuration property.
        /// </summary>
        /// <param name="value">The agent identifier to validate.</param>
        private static void ValidateId(object value)
        {
            var agentId = value as string;
            // Guid.TryParse is false for null, so a missing id also fails this check.
            if (!ValidateGuid(agentId))
            {
                throw new ArgumentException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    ManagementAgentResources.ConfigurationAgentIdNotValidMessage,
                    agentId));
            }
        }

        /// <summary>
        /// Validates the last command identifier configuration property.
        /// </summary>
        /// <param name="value">The last command identifier to validate.</param>
        private static void ValidateLastCommandId(object value)
        {
            var lastCmdId = value as string;
            // Blank is accepted here, unlike the agent id, so the last command can be cleared.
            if (!string.IsNullOrWhiteSpace(lastCmdId) && !ValidateGuid(lastCmdId))
            {
                throw new ArgumentException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    ManagementAgentResources.ConfigurationLasttCommandIdNotValidMessage,
                    lastCmdId));
            }
        }

        /// <summary>
        /// Validates the last command restart status configuration property.
        /// </summary>
        /// <param name="value">The last command identifier to validate.</param>
        private static void ValidateLastCommandRestartStatus(object value)
        {
            var lastCmdRestartStatus = value as string;
            CommandStatus status;

            // Enum.TryParse also accepts numeric strings such as "7", including values that are
            // not defined in the enum.
            if (!string.IsNullOrWhiteSpace(lastCmdRestartStatus) && !Enum.TryParse<CommandStatus>(lastCmdRestartStatus, out status))
            {
                throw new ArgumentException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    ManagementAgentResources.ConfigurationLastCommandRestartStatusNotValidMessage,
                    lastCmdRestartStatus));
            }
        }

        /// <summary>
        /// Validates if the input parameter value has a valid GUID format.
        /// </summary>
        /// <param name="value">The GUID to validate.</param>
        /// <returns>If the GUID is valid.</returns>
        private static bool ValidateGuid(string value)
        {
            Guid guid;
            // TryParse accepts all the standard GUID layouts, with or without braces and hyphens.
            return Guid.TryParse(value, out guid);
        }
        #endregion
    }
}
