using System.Timers;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Represents an agent Polling Service
    /// </summary>
    public class AgentPollingService
    {
        /// <summary>
        /// Timer to run the polling activities.
        /// </summary>
        public Timer Timer { get; set; }

        /// <summary>
        /// Number of Milliseconds between each execution
        /// </summary>
        public int TotalMilliseconds { get; set; }

        /// <summary>
        /// Whether the timer should execute or not.
        /// </summary>
        public AgentServiceStatus Status { get; set; }

        /// <summary>
        /// Type of agent
        /// </summary>
        public VRMAgentServices AgentType { get; set; }
    }
}
