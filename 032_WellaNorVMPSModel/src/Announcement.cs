/*
 * Holds a named message with a culture and an optional last-update time, exposed as a data
 * contract over plain backing fields.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class Announcement
	{
		#region MEMBERS
		#region NAME
		private string name;
		[DataMember]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		#endregion

		#region MESSAGE
		private string message;
		[DataMember]
		public string Message
		{
			get { return message; }
			set { message = value; }
		}
		#endregion

		#region CULTURE
		/// <summary>
		/// Unlike name and message, which start null, culture starts as an empty string.
		/// </summary>
		private string culture = string.Empty;
		[DataMember]
		public string Culture
		{
			get { return culture; }
			set { culture = value; }
		}
		#endregion

		#region LASTUPDATE
		private DateTime? lastUpdate;
		[DataMember]
		public DateTime? LastUpdate
		{
			get { return lastUpdate; }
			set { lastUpdate = value; }
		}
		#endregion
		#endregion

		#region CONSTRUCTORS

		public Announcement()
		{
		}

		/// <summary>
		/// Sets only the name. Message and LastUpdate stay null.
		/// </summary>
		public Announcement(string name)
		{
			this.name = name;
		}
		#endregion
	}

}
