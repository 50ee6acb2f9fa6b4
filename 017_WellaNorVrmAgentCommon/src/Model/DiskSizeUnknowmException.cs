using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// class for DiskSizeUnknowmException
    /// </summary>
    [SerializableAttribute]
    public class DiskSizeUnknowmException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiskSizeUnknowmException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public DiskSizeUnknowmException(string Message) : base(Message) { }
    }
}
