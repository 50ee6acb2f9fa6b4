/*
 * Holds one name/value pair attached to a physical machine, identified by PhysicalMachineID.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class PhysicalMachineProperty : VrmEntityBase
	{
		#region MEMBERS
		#region PHYSICALMACHINE
		[DataMember]
		public Guid PhysicalMachineID { get; set; }
		#endregion

		#region NAME
		[DataMember]
		public string Name { get; set; }
		#endregion

		#region VALUE
		[DataMember]
		public string Value { get; set; }
		#endregion
		#endregion
	}
}
