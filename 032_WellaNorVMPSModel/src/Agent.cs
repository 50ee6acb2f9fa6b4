/*
 * Describes an agent through a free-form capabilities list, with one derived AgentType and
 * Is...Agent checks layered on that list. IsAlive and AgentType are not DataMembers; only
 * ManagesAll, Capabilities and the AgentInfo members are serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ResourceValues = WellaNor.Common.BaseModel.ResourceValues;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class Agent : AgentInfo
	{
		/// <summary>
		/// This is a second name for AgentInfo.AgentAlive and keeps no state of its own.
		/// </summary>
		public bool IsAlive
		{
			get { return AgentAlive; }
			set { AgentAlive = value; }
		}

		#region MEMBERS

		#region MANAGESALL
		[DataMember]
		public bool ManagesAll { get; set; }
		#endregion

		#region CAPABILITIES
		/// <summary>
		/// Starts as an empty list, so AddCapability works on a new instance. The Capabilities
		/// setter can replace it, including with null.
		/// </summary>
		private List<String> capabilities = new List<String>();

		[DataMember]
		public List<string> Capabilities { get { return capabilities; } set { capabilities = value; } }
		#endregion
		#endregion

		#region METHODS
		public void AddCapability(String cap)
		{
			capabilities.Add(cap);
		}

		/// <summary>
		/// The getter tests the list in a fixed priority order and returns the first match. It
		/// returns "" when nothing matches. The setter appends rather than replaces, so after
		/// setting "WMI" and then the hypervisor type named EvteToHypervisor, the getter still
		/// reports EvteToHypervisor. Empty or null values are ignored.
		/// </summary>
		public String AgentType
		{
			get
			{
				string retVal = "";
				if (capabilities.Contains(ResourceValues.AgentTypes.EvteToHypervisor))
				{
					retVal = ResourceValues.AgentTypes.EvteToHypervisor;
				}
				else if (capabilities.Contains(ResourceValues.AgentTypes.VSphereHypervisor))
				{
					retVal = ResourceValues.AgentTypes.VSphereHypervisor;
				}
				else if (capabilities.Contains(ResourceValues.AgentTypes.WMI))
				{
					retVal = ResourceValues.AgentTypes.WMI;
				}
				else if (capabilities.Contains(ResourceValues.AgentTypes.HyperVHypervisor))
				{
					retVal = ResourceValues.AgentTypes.HyperVHypervisor;
				}
				else if (capabilities.Contains(ResourceValues.AgentTypes.XenHypervisor))
				{
					retVal = ResourceValues.AgentTypes.XenHypervisor;
				}
				else if (capabilities.Contains(ResourceValues.AgentTypes.AmazonHypervisor))
				{
					retVal = ResourceValues.AgentTypes.AmazonHypervisor;
				}
				return retVal;
			}
			set
			{
				if (!String.IsNullOrEmpty(value))
					capabilities.Add(value);	
			}
		}

		/// <summary>
		/// Tests the same EvteToHypervisor entry that heads AgentType's priority list.
		/// </summary>
		public bool IsVirtualCenterAgent()
		{
            return capabilities.Contains(ResourceValues.AgentTypes.EvteToHypervisor);
		}

		public bool IsHyperVAgent()
		{
			return capabilities.Contains(ResourceValues.AgentTypes.HyperVHypervisor);
		}

		public bool IsXenAgent()
		{
			return capabilities.Contains(ResourceValues.AgentTypes.XenHypervisor);
		}

		public bool IsWMIAgent()
		{
			return capabilities.Contains(ResourceValues.AgentTypes.WMI);
		}

		public bool IsAmazonAgent()
		{
			return capabilities.Contains(ResourceValues.AgentTypes.AmazonHypervisor);
		}
		#endregion
	}
}
