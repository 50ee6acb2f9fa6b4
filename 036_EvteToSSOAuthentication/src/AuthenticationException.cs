using System;
using System.Runtime.Serialization;

namespace EvteTo.SSOAuthentication
{

    /// <summary>
    /// Exception to represent an authentication failure.
    /// </summary>
    [Serializable]
    public class AuthenticationException : Exception
    {

        /// <summary>
        /// Creates an AuthenticationException with message, "Authentication failed"
        /// </summary>
        public AuthenticationException() 
            : base("Authentication failed")
        {
        }

        /// <summary>
        /// Creates an AuthenticationException with message, "Authentication failed", and an inner exception that can be used to specify diagnostic information.
        /// </summary>
        /// <param name="innerException">Inner exception providing diagnostic information that helped determine the authentication failure.</param>
        public AuthenticationException(Exception innerException) 
            : base("Authentication failed", innerException)
        {
        }

        /// <summary>
        /// Creates an AuthenticationException with a message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public AuthenticationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates an AuthenticationException with a message and an inner exception that can be used to specify diagnostic information.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception providing diagnostic information that helped determine the authentication failure.</param>
        public AuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates an AuthenticationException with serialization information.
        /// </summary>
        protected AuthenticationException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
