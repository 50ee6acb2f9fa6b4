/*
 * Distinguishes the two kinds of agent; the member comments say where each one executes its
 * commands.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    public enum AgentType
    {
        /// <summary>
        /// Guest agents are part of the vm guest (the vm that is being managed) and execute commands in the context of the vm.
        /// </summary>
        GuestAgent,

        /// <summary>
        /// Proxy agents execute commands against target vms via API like calls using the hypervisors management layer
        /// </summary>
        ProxyAgent
    }
}
