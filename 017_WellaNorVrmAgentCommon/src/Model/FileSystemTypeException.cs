using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// class for file system type exception
    /// </summary>
    [SerializableAttribute]
    public class FileSystemTypeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemTypeException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public FileSystemTypeException(string Message) : base(Message) { }
    }
}
