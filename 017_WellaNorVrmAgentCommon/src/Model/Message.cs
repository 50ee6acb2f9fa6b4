namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// class to encapsulate the result from a work item.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Gets or sets the detail.
        /// </summary>
        /// <value>
        /// The detail.
        /// </value>
        public string Detail { get; set; }
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public MessageStatus Status { get; set; }
    }
}
