using System;

namespace WellaNor.Vrm.Agent.Common
{
    /// <summary>
    /// Exception when endpoint class is not found.
    /// </summary>
    [Serializable]
    public class EndpointNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class.
        /// </summary>
        public EndpointNotFoundException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public EndpointNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public EndpointNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
        
    }
}
