/*
 * Holds a host reservation policy's name, description and last-modified time on top of VrmEntity.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract( Namespace = "http://WellaNor.VMPS.Model")]
	public class HostReservationPolicy : VrmEntity
	{
		#region MEMBERS

		#region LASTMODIFIED
		[DataMember]
		public DateTime LastModified { get; set; }
		#endregion

		#region NAME
		/// <summary>
		/// Name and Description are declared again here and hide the inherited members. Code that
		/// holds this object as VrmEntityBase or VrmEntity reads and writes those other properties
		/// instead.
		/// </summary>
		[DataMember]
		public string Name { get; set; }
		#endregion

		#region DESCRIPTION
		[DataMember]
		public string Description { get; set; }
		#endregion

		#endregion
	}
}
