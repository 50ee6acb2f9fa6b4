/*
 * Pairs a primary workflow's Guid with an external workflow's Guid as a two-field data contract.
 */
namespace WellaNor.VMPS.Model
{
	using System;
    using System.Runtime.Serialization;

	/// <summary>
    /// Represents an external workflow mapping.
	/// </summary>
	[Serializable]
	[DataContract (Namespace = "http://WellaNor.VMPS.Model")]
    public class ExternalWorkflowMapping
	{
		#region MEMBERS
		
		#region PRIMARYWORKFLOWID
        [DataMember]
		public Guid PrimaryWorkflowId { get; set; }
		#endregion

        #region EXTERNALWORKFLOWID
        [DataMember]
        public Guid ExternalWorkflowId { get; set; }
        #endregion

		#endregion

    }
}
