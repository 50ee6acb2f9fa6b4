using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// class for IncorrectDiskNumberException.
    /// </summary>
    [SerializableAttribute]
    public class IncorrectDiskNumberException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectDiskNumberException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public IncorrectDiskNumberException(string Message) : base(Message) { }
    }
}
