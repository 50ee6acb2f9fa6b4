using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// This exception takes only a message, so any underlying error has to be folded into its text.
    /// </summary>
    [SerializableAttribute]
    public class DiskSizeFormatException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiskSizeFormatException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public DiskSizeFormatException(string Message) : base(Message) { }
    }
}
