namespace EvteTo.Cafe.AppDirectorTypes
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Base response result carrying an error flag and a list of messages.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "The response results are small, mostly planned type hierarchies")]
    [JsonObject]
    public class ResponseResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseResult"/> class.
        /// </summary>
        public ResponseResult()
        {
            // MessageList is never null, even when the response omits messageList, so callers can
            // iterate it without a check. Each Message inside must carry messageType, message and
            // messageKey, because they are Required.Always; if one is missing, deserialization of
            // the whole response fails.
            this.MessageList = new List<Message>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has errors.
        /// </summary>
        /// <value><c>true</c> if errors; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "errors")]
        public bool Errors { get; set; }

        /// <summary>
        /// Gets the message list.
        /// </summary>
        /// <value>
        /// The message list.
        /// </value>
        [JsonProperty(PropertyName = "messageList")]
        public IList<Message> MessageList { get; private set; }
    }

    /// <summary>
    /// Response whose result is a boolean value.
    /// </summary>
    [JsonObject]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "The response results are small, mostly planned type hierarchies")]
    public class BooleanResponse : ResponseResult
    {
        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This object is instantiatd by the JSON parsing layer")]
        [JsonProperty(PropertyName = "result")]
        public bool Result { get; private set; }
    }

    /// <summary>
    /// Simple message object 1..N of which is returned in response.
    /// </summary>
    [JsonObject]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "The response results are small, mostly planned type hierarchies")]
    public class Message
    {
        /// <summary>
        /// Gets or sets the message type of this message object.
        /// </summary>
        [JsonProperty(PropertyName = "messageType", Required = Required.Always)]
        public MessageType MessageType { get; set; }

        /// <summary>
        /// Gets or sets the message text for this message object.
        /// </summary>
        [JsonProperty(PropertyName = "message", Required = Required.Always)]
        public string MessageText { get; set; }

        /// <summary>
        /// Gets or sets the message key for this message object.
        /// </summary>
        [JsonProperty(PropertyName = "messageKey", Required = Required.Always)]
        public string MessageKey { get; set; }

        /// <summary>
        /// Gets or sets the property of the message that caused the error.
        /// </summary>
        /// <value>
        /// The property name causing the error.
        /// </value>
        [JsonProperty(PropertyName = "property")]
        public string Property { get; set; }
    }
}
