/*
 * Holds an agent's identity and status data: name, version, host, location, liveness, processed
 * work-item count and last access time.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class AgentInfo : VrmEntity
    {
        #region MEMBERS

        #region AGENTNAME
        /// <summary>
        /// Reads and writes the inherited Name. It has no backing field of its own, so the same
        /// value is serialized under both member names.
        /// </summary>
        [DataMember]
        public string ProxyAgentName { get => Name; set => Name = value; }
        #endregion

        #region VERSION
        [DataMember]
        public string ProxyAgentVersion { get; set; }
        #endregion

        #region HOSTNAME
        [DataMember]
        public string HostName { get; set; }
        #endregion

        #region LOCATION
        [DataMember]
        public string Location { get; set; }
        #endregion

        #region AGENTALIVE
        [DataMember]
        public bool AgentAlive { get; set; }
        #endregion

        #region WORKITEMS
        [DataMember]
        public long WorkitemsProcessed { get; set; }
        #endregion

        #region LASTACCESS
        /// <summary>
        /// Nullable so that an agent with no recorded access can be told apart from one with a real
        /// timestamp.
        /// </summary>
        [DataMember]
        public DateTime? LastAccess { get; set; }
        #endregion
        #endregion
    }
}
