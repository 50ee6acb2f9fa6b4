using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	/// <summary>
	/// Represents a management API service endpoint.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class ManagementEndpoint : VrmEntity
	{
        /// <summary>
        /// Empty constructor; InterfaceType stays null.
        /// </summary>
        public ManagementEndpoint()
        { }

		#region MEMBERS

        [DataMember]
		public string InterfaceType { get; set; }

		#endregion
	}
}
