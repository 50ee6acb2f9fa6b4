namespace EvteTo.Cafe
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Exception thrown when the endpoint is not found.
    /// </summary>
    [Serializable]
    public class EndpointNotFoundException : InvalidOperationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class.
        /// </summary>
        public EndpointNotFoundException()
            : base("Endpoint not found.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class.
        /// </summary>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public EndpointNotFoundException(Exception innerException)
            : base("Endpoint not found.", innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public EndpointNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class.
        /// </summary>
        /// <param name="endpointTypeId">
        /// The endpoint Type Id.
        /// </param>
        public EndpointNotFoundException(string endpointTypeId)
            : base(string.Format(CultureInfo.InvariantCulture, "Endpoint not found. ID: {0}", endpointTypeId))
        {
            // Only this constructor sets EndpointTypeId; the others leave it null, and that null
            // is still written and read back during serialization.
            this.EndpointTypeId = endpointTypeId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        protected EndpointNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Restores the value stored under the same key by GetObjectData; the two key strings
            // must stay identical or the property is lost across serialization.
            this.EndpointTypeId = info.GetString("EndpointTypeId");
        }

        /// <summary>
        /// Gets the endpoint Type Id.
        /// </summary>
        public string EndpointTypeId { get; private set; }

        /// <summary>
        /// Get the object data.
        /// </summary>
        /// <param name="info">
        /// The SerializationInfo.
        /// </param>
        /// <param name="context">
        /// The StreamingContext.
        /// </param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call must run first so the standard exception fields such as message and
            // inner exception are stored alongside the extra property.
            base.GetObjectData(info, context);
            // A null EndpointTypeId is stored as null, and GetString returns null on
            // deserialization, so the round trip keeps it.
            info.AddValue("EndpointTypeId", this.EndpointTypeId);
        }
    }
}
