using System;
using System.Runtime.Serialization;

using WellaNor.Common;
using WellaNor.Common.Client;

namespace WellaNor.Common.Exceptions
{
    /// <summary>
    /// Endpoint Untrusted Certificate Exception.
    /// </summary>
    [Serializable]
    public class EndpointUntrustedCertificateException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the EndpointUntrustedCertificateException class.
        /// </summary>
        public EndpointUntrustedCertificateException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the EndpointUntrustedCertificateException class.
        /// </summary>
        /// <param name="baseException">Untrusted certificate exception.</param>
        public EndpointUntrustedCertificateException(UntrustedCertificateException baseException)
            : this(CommonStrings.ConectionFailedDueToCertError, baseException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EndpointUntrustedCertificateException class.
        /// </summary>
        /// <param name="message">The message.</param>
        public EndpointUntrustedCertificateException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EndpointUntrustedCertificateException class.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="exception">Inner exception</param>
        public EndpointUntrustedCertificateException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EndpointUntrustedCertificateException class.
        /// </summary>
        /// <param name="serializationInfo">Serialization info</param>
        /// <param name="streamingContext">Streaming Context</param>
        protected EndpointUntrustedCertificateException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
