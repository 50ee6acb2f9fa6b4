/*
 * Exception type derived directly from Exception, with the three usual constructors and a
 * protected serialization constructor that works with the [Serializable] attribute.
 */
namespace EvteTo.Cafe.Client
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class SubtenantInUseException : Exception
    {
        public SubtenantInUseException()
        {
        }

        public SubtenantInUseException(string message)
            : base(message)
        {
        }

        public SubtenantInUseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SubtenantInUseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
