/*
 * Holds one agent's settings: its ID, raw XML, a virtual machine name and name/value parameters.
 * It is marked only [Serializable], not as a data contract. The two strings start empty and the
 * parameter list starts empty, while AgentID starts null.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	public class AgentConfig
	{
		#region MEMBERS
		private string agentID;
		public string AgentID
		{
			get { return agentID; }
			set { agentID = value; }
		}

		private string rawXML = "";
		public string RawXML
		{
			get { return rawXML; }
			set { rawXML = value; }
		}

		private string virtualMachineName = "";
		public string VirtualMachineName
		{
			get { return virtualMachineName; }
			set { virtualMachineName = value; }
		}

		private List<NameValue> parameters = new List<NameValue>();
		public List<NameValue> Parameters
		{
			get { return parameters; }
			set { parameters = value; }
		}
		#endregion
	}
}
