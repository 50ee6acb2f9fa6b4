/*
 * A VrmEntity whose CategoryID is just another name for the inherited Guid ID.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace = "http://WellaNor.VMPS.Model")]
	public class Category : VrmEntity
	{
		#region CATEGORYID
		[DataMember]
		public Guid CategoryID
		{
			get { return ID; }
			set { ID = value; }
		}
		#endregion
	}
}
