using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// StaticNetworkConfigurationException object.
    /// </summary>
    [SerializableAttribute]
    public class StaticNetworkConfigurationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StaticNetworkConfigurationException"/> class.
        /// </summary>
        /// <param name="Message">The message.</param>
        public StaticNetworkConfigurationException(string Message) : base(Message) { }
    }
}
