using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The view model representation of a virtual host
    /// </summary>
    public class VirtualHostViewModel : VirtualHostInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public VirtualHostViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualHostViewModel"/> class.
        /// </summary>
        /// <param name="host">
        /// The host object.
        /// </param>
        internal VirtualHostViewModel(Host host)
            : base(host)
        {
            // The name stays null when no agent is loaded.
            this.AgentName = host.Agent != null ? host.Agent.AgentName : null;
        }

        /// <summary>
        /// Gets or sets the agent name
        /// </summary>
        public string AgentName { get; set; }
    }
}
