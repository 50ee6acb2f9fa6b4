namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System;

    /// <summary>
    /// Prescribes the command call-back event arguments.
    /// </summary>
    public class CommandCallbackEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public int Progress { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }
    }
}
