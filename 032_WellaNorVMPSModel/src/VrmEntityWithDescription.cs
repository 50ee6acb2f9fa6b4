/*
 * An abstract named Guid entity that adds only a Description, without VrmEntity's unique ID and
 * flags.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.Common.BaseModel")]
	public abstract class VrmEntityWithDescription : VrmEntityBase
	{
		#region MEMBERS

		#region DESCRIPTION
		[DataMember]
		public String Description { get; set; }
		#endregion

		#endregion
	}
}
