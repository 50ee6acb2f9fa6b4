using System;
using System.Runtime.Serialization;

namespace EvteTo.Cafe.Client
{
    /// <summary>
    /// An exception for failed registration actions.
    /// </summary>
    [Serializable]
    public class RegistrationFailureException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationFailureException"/> class.
        /// </summary>
        public RegistrationFailureException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationFailureException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public RegistrationFailureException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationFailureException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) 
        /// if no inner exception is specified.</param>
        public RegistrationFailureException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationFailureException"/> class.
        /// </summary>
        /// <param name="info"><see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context"><see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected RegistrationFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
