namespace WellaNor.Common.Parsing
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Exception thrown during command line parsing.</summary>
    [Serializable]
    public class CommandParseException : Exception
    {
        /// <summary>Creates a new instance of the <see cref="CommandParseException" /> class.</summary>
        public CommandParseException()
        {
        }

        /// <summary>Creates a new instance of the <see cref="CommandParseException" /> class using the specified exception message and inner exception.</summary>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The <see cref="Exception.InnerException" />.</param>
        public CommandParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Creates a new instance of the <see cref="CommandParseException" /> class using the specified exception message.</summary>
        /// <param name="message">The error message.</param>
        public CommandParseException(string message)
            : base(message)
        {
        }

        /// <summary>Creates a new instance of the <see cref="CommandParseException" /> class using the specified serialization data.</summary>
        /// <param name="info">The <see cref="SerializationInfo" />.</param>
        /// <param name="context">The <see cref="StreamingContext" />.</param>
        protected CommandParseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
