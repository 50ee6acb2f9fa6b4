using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// class for IncorrectNetworkNumberException.
    /// </summary>
    [SerializableAttribute]
    public class IncorrectNetworkNumberException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectNetworkNumberException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public IncorrectNetworkNumberException(string Message) : base(Message) { }
    }
}
