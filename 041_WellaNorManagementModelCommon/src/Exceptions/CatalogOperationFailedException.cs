using System;

namespace WellaNor.ManagementModel.Common.Exceptions
{
    /// <summary>
    /// Serializable exception for a failed catalog operation. The three constructors mirror those
    /// of System.Exception, so an underlying cause can be kept as the inner exception.
    /// </summary>
    [Serializable]
    public class CatalogOperationFailedException : Exception
    {
        /// <summary>
        /// Constructs a new catalog operation failed exception.
        /// </summary>
        public CatalogOperationFailedException() : base() { }

        /// <summary>
        /// Construct a new catalog operation failed exception with a message.
        /// </summary>
        /// <param name="message"> Message for exception.</param>
        public CatalogOperationFailedException( string message ) : base( message ) { }

        /// <summary>
        /// Constructs a new catalog operation failed exception with a message and inner exception.
        /// </summary>
        /// <param name="message"> Message for exception.</param>
        /// <param name="inner"> Inner exception.</param>
        public CatalogOperationFailedException( string message, Exception inner )
            : base( message, inner ) { }
    }
}
