using System;
using System.Runtime.Serialization;
using System.Net.Http;

namespace WellaNor.Common.Client
{
    /// <summary>
    /// Generic serializable exception. Generally supplied in response to a REST request
    /// indicating an error.
    /// </summary>
    [Serializable]
    public class GenericRestException : Exception
    {
        /// <summary>
        /// Creates a new instance of <see cref="GenericRestException"/>.
        /// </summary>
        public GenericRestException() : base("Generic REST error") { }

        /// <summary>
        /// Creates a new instance of <see cref="GenericRestException"/>.
        /// </summary>
        /// <param name="message">Message.</param>
        public GenericRestException(string message) : base(message) { }

        /// <summary>
        /// Creates a new instance of <see cref="GenericRestException"/>.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        public GenericRestException(Exception innerException) : base("Generic REST error", innerException) { }

        /// <summary>
        /// Creates a new instance of <see cref="GenericRestException"/>.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
        public GenericRestException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Creates a new instance of <see cref="GenericRestException"/>.
        /// </summary>
        /// <param name="httpResponse">The generic HTTP response message.</param>
        public GenericRestException(HttpResponseMessage httpResponse) : base("Generic REST error") { HttpResponseMessage = httpResponse; }

        /// <summary>
        /// Creates a new instance of <see cref="GenericRestException"/>.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="httpResponse">The generic HTTP response message.</param>
        public GenericRestException(string message, HttpResponseMessage httpResponse) : base(message) { HttpResponseMessage = httpResponse; }

        /// <summary>
        /// Protected constructor used for serialization of the <see cref="GenericRestException"/> object.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        protected GenericRestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the name written in GetObjectData; renaming either side breaks
            // deserialization of instances already stored or sent across a boundary.
            HttpResponseMessage = (HttpResponseMessage)info.GetValue("HttpResponseMessage", typeof(HttpResponseMessage));
        }

        /// <summary>
        /// Gets or sets the generic HTTP response message.
        /// </summary>
        public HttpResponseMessage HttpResponseMessage { get; private set; }

        /// <summary>
        /// Add the message details and type to the serializable object.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first so the message, inner exception and stack trace travel
            // with the exception.
            base.GetObjectData(info, context);
            // The key matches the one the serialization constructor reads, so the two must change
            // together. The response type is not serializable, so only a null value is written.
            info.AddValue("HttpResponseMessage", null, typeof(HttpResponseMessage));
        }
    }
}
