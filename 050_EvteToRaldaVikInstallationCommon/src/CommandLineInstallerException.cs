using System;
using System.Runtime.Serialization;

namespace EvteTo.RaldaVik.Installation.Common
{
    /// <summary>
    /// The extra information is not written by GetObjectData or read back by the serialization
    /// constructor, so it is lost after a serialization round trip.
    /// </summary>
    [Serializable()]
    public class CommandLineInstallerException : System.Exception
    {
        public CommandLineInstallerException() { }

        public CommandLineInstallerException(string message) : base(message) { }

        public CommandLineInstallerException(string message, string additionalInformation)
            : base(message)
        {
            this.AdditionalInformation = additionalInformation;
        }

        public CommandLineInstallerException(string message, System.Exception ex) : base(message, ex) { }

        /// <summary>
        /// Initializes a new instance of an exception that can be serialized.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.
        /// <param name="context">The contextual information about the source or destination.
        protected CommandLineInstallerException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public string AdditionalInformation { get; private set; }

        /// <summary>
        /// The additional information is appended on its own line after the standard text, and only
        /// when it is non-null.
        /// </summary>
        public override string ToString()
        {
            string message = base.ToString();
            if (this.AdditionalInformation != null)
            {
                message = message + Environment.NewLine + this.AdditionalInformation;
            }

            return message;
        }

        /// <summary>
        /// Sets the specified SerializationInfo with information about the exception and 
        /// retrieves the error message.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.
        /// <param name="context">The contextual information about the source or destination.
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
