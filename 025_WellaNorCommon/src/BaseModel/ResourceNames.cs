namespace WellaNor.Common.BaseModel
{
    /// <summary>
    /// Resource names, used mostly among agents, task dispatchers and backend workflows.
    /// </summary>
    public static class ResourceNames
    {
        /// <summary>
        /// Specifies the agent name which this agent is filtered on. 
        /// </summary>
        public static readonly string AgentName = "WellaNor.Agent.Name";

        /// <summary>
        /// Specifies the agent type.
        /// </summary>
        public static readonly string AgentType = "WellaNor.Agent.Type";

        /// <summary>
        /// Specifies the server an agent publishes tasks for.
        /// </summary>
        public static readonly string Server = "WellaNor.Agent.Server";

        /// <summary>
        /// Specifies the storage path associated with a host reservation.
        /// </summary>
        public static readonly string StoragePath = "WellaNor.HostReservation.StoragePath";
    }
}
