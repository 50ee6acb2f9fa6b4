using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.ManagementEndpointTypes
{
    /// <summary>
    /// Specifies the types of management nodes that can be registered with the management agent.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// Description gives the wire value; the name stays in capitals to match it.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "VA")]
        [Description("VA")]
        VA,

        /// <summary>
        /// The wire value is "RALDAVIK" while the member name is RaldaVik; renaming the member does not
        /// change it.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Iaa")]
        [Description("RALDAVIK")]
        RaldaVik,

        /// <summary>
        /// A node that hosts a management endpoint for the agents (reached on port 5480).
        /// </summary>
        [Description("MANAGEMENT_AGENT")]
        ManagementAgent,
    }
}
