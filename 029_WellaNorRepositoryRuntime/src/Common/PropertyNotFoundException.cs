/*
 * Provides the exception for a missing global property or entity property path, with the usual
 * constructors.
 */
namespace WellaNor.Repository.Runtime.Common
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A named property (global property or entity property path) does not exist.
    /// </summary>
    [Serializable]
    public class PropertyNotFoundException : Exception
    {
        public PropertyNotFoundException()
        {
        }

        public PropertyNotFoundException(string message)
            : base(message)
        {
        }

        public PropertyNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The [Serializable] attribute requires this constructor to rebuild the exception when it
        /// is deserialized.
        /// </summary>
        protected PropertyNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
