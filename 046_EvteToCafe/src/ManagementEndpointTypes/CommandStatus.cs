using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.ManagementEndpointTypes
{
    /// <summary>
    /// Specifies the state of a node command.
    /// </summary>
    public enum CommandStatus
    {
        /// <summary>
        /// The node command has been queued.
        /// </summary>
        [Description("QUEUED")]
        Queued,
        
        /// <summary>
        /// The node command is executing.
        /// </summary>
        [Description("PROCESSING")]
        Processing,
        
        /// <summary>
        /// The node rejected the command.
        /// </summary>
        [Description("REJECTED")]
        Rejected,
        
        /// <summary>
        /// The node requeued the command.
        /// </summary>
        [Description("REQUEUED")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Requeued")]
        Requeued,
        
        /// <summary>
        /// The node completed the command.
        /// </summary>
        [Description("COMPLETED")]
        Completed,
        
        /// <summary>
        /// The node failed to process the command.
        /// </summary>
        [Description("FAILED")]
        Failed,

        /// <summary>
        /// The command waits for the node's agent to take it: the same state as Queued.
        /// </summary>
        [Description("QUEUED")]
        PendingAgent = Queued,

        /// <summary>
        /// The agent is running the command: the same state as Processing.
        /// </summary>
        [Description("PROCESSING")]
        Running = Processing,

        /// <summary>
        /// The agent finished the command successfully: the same state as Completed.
        /// </summary>
        [Description("COMPLETED")]
        Finished = Completed,
    }
}
