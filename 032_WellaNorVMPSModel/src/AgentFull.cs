/*
 * Extends Agent with the lists of hosts and hypervisors it manages. Both lists start null until
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace = "http://WellaNor.VMPS.Model")]
	public class AgentFull: Agent
	{
		#region MEMBERS

		#region MANAGEDHOSTS
		[DataMember]
        public List<Host> ManagedHosts { get; set; }
		#endregion

		#region MANAGEDHYPERVISORS
		[DataMember]
        public List<HyperVisor> ManagedHypervisors { get; set; }
		#endregion

		#endregion
	}
}
