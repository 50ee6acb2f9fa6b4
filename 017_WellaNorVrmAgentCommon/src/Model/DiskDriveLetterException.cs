using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// class for DiskDriveLetterException.
    /// </summary>
    [SerializableAttribute]
    public class DiskDriveLetterException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiskDriveLetterException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public DiskDriveLetterException(string Message) : base(Message) { }
    }
}
