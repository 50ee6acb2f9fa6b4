namespace EvteTo.Cafe.ConsoleProxyTypes
{
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Request VM console ticket.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class TicketRequestInfo
    {
        /// <summary>
        /// Gets or sets Ticket.
        /// </summary>
        [JsonProperty(PropertyName = "ticket", Required = Required.Always)]
        public string Ticket { get; set; }

        /// <summary>
        /// Gets or setsVimHostName.
        /// </summary>
        [JsonProperty(PropertyName = "host", Required = Required.Always)]
        public string Host { get; set; }

        /// <summary>
        /// Gets or sets Vm Id.
        /// </summary>
        [JsonProperty(PropertyName = "vmId", Required = Required.Always)]
        public string VirtualMachineId { get; set; }

        /// <summary>
        /// Gets or sets Vm Name.
        /// </summary>
        [JsonProperty(PropertyName = "vmName", Required = Required.Always)]
        public string VirtualMachineName { get; set; }

        /// <summary>
        /// Gets or sets Vm Console UserName.
        /// </summary>
        [JsonProperty(PropertyName = "userName", Required = Required.Always)]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets Thumb Print.
        /// </summary>
        [JsonProperty(PropertyName = "thumbprintValue", Required = Required.Always)]
        public string ThumbprintValue { get; set; }
    }

    /// <summary>
    /// VM console ticket.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class TicketInfo
    {
        /// <summary>
        /// Gets or sets Ticket.
        /// </summary>
        [JsonProperty(PropertyName = "ticket", Required = Required.Always)]
        public string Ticket { get; set; }
    }
}
