/*
 * Declares a serializable exception type that adds no members of its own beyond the four standard
 * exception constructors.
 */
namespace WellaNor.Repository.Runtime.Common
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class RepositorySqlException : Exception
    {
        public RepositorySqlException()
        {
        }

        public RepositorySqlException(string message)
            : base(message)
        {
        }

        public RepositorySqlException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This constructor is needed so the exception can be rebuilt when it is deserialized.
        /// </summary>
        protected RepositorySqlException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
