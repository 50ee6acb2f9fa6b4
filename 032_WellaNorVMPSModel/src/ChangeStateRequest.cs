/*
 * Asks a workflow, named by WorkflowID, to move to NextState. IsEvent marks whether the request is
 * an event.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace="http://WellaNor.VMPS.Model")]
	public class ChangeStateRequest : VrmEntityBase
	{
		#region MEMBERS

		#region WORKFLOWID
		[DataMember]
		public Guid WorkflowID { get; set; }
		#endregion

		#region NEXTSTATE
		[DataMember]
		public string NextState { get; set; }
		#endregion

		#region ISEVENT
		[DataMember]
		public bool IsEvent { get; set; }
		#endregion
		#endregion
	}
}
