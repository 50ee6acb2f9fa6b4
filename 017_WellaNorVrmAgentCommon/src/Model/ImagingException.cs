using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// class for ImagingException.
    /// </summary>
    [SerializableAttribute]

    public class ImagingException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagingException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public ImagingException(string Message) : base(Message) { }
    }
}
