/*
 * Holds one logged event as a flat record: IDs, priority and severity, timestamp, the machine,
 * process and thread it came from, the raw and formatted message text, and its categories. Each
 * field is an independent DataMember with no logic.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace WellaNor.VMPS.Model
{
	/// <summary>
	/// Represents a Audit Track Detail
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class Audit
	{
		#region MEMBERS
		#region LOGID
		[DataMember]
		public int LogID { get; set; }
		#endregion

		#region EVENTID
		[DataMember]
		public int EventID { get; set; }
		#endregion

		#region PRIORITY
		[DataMember]
		public int Priority { get; set; }
		#endregion

		#region SEVERITY
		/// <summary>
		/// Uses the standard diagnostics event level, such as Error, Warning or Information.
		/// </summary>
		[DataMember]
		public TraceEventType Severity { get; set; }
		#endregion

		#region TITLE
		[DataMember]
		public string Title { get; set; }
		#endregion

		#region TIMESTAMP
		[DataMember]
		public DateTime Timestamp { get; set; }
		#endregion

		#region MACHINENAME
		[DataMember]
		public string MachineName { get; set; }
		#endregion

		#region APPDOMAINNAME
		[DataMember]
		public string AppDomainName { get; set; }
		#endregion

		#region PROCESSID
		/// <summary>
		/// Stored as text, like Win32ThreadID, rather than as a number.
		/// </summary>
		[DataMember]
		public string ProcessID { get; set; }
		#endregion

		#region PROCESSNAME
		[DataMember]
		public string ProcessName { get; set; }
		#endregion

		#region THREADNAME
		[DataMember]
		public string ThreadName { get; set; }
		#endregion

		#region WIN32THREADID
		[DataMember]
		public string Win32ThreadID { get; set; }
		#endregion

		#region MESSAGE
		[DataMember]
		public string Message { get; set; }
		#endregion

		#region FORMATTEDMESSAGE
		/// <summary>
		/// A separate copy of the message text next to Message. Neither is derived from the other
		/// here.
		/// </summary>
		[DataMember]
		public string FormattedMessage { get; set; }
		#endregion

		#region CATEGORIES
		[DataMember]
		public string Categories { get; set; }
		#endregion
		#endregion
	}
}
