/*
 * Declares a serializable exception that carries only an optional message and inner exception, and
 * adds no state of its own.
 */
using System;
using System.Runtime.Serialization;


namespace WellaNor.Setup.Exceptions
{
    [Serializable]
    public class VcacConfigurationException : Exception, ISerializable
    {
        public VcacConfigurationException() { }
        public VcacConfigurationException(string message) : base(message) { }
        public VcacConfigurationException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Deserialization rebuilds the exception through this constructor; the base constructor
        /// restores the message and inner exception from the stored data.
        /// </summary>
        protected VcacConfigurationException(SerializationInfo exceptionInfo, StreamingContext exceptionContext)
            : base(exceptionInfo, exceptionContext)
        {
        }
    }
}
