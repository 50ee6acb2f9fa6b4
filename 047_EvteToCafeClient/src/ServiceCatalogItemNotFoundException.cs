/*
 * Exception type derived from InvalidOperationException, so handlers that catch that base type
 * also catch it. It passes each message and inner exception through unchanged.
 */
namespace EvteTo.Cafe.Client
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ServiceCatalogItemNotFoundException : InvalidOperationException
    {
        public ServiceCatalogItemNotFoundException()
        {
        }

        public ServiceCatalogItemNotFoundException(string message)
            : base(message)
        {
        }

        public ServiceCatalogItemNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This constructor rebuilds the exception from SerializationInfo, which a [Serializable]
        /// exception needs in order to be deserialized.
        /// </summary>
        protected ServiceCatalogItemNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
