/*
 * Holds mail server settings and an optional stored credential. GetNetworkCredential turns that
 * credential into a NetworkCredential for sending.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using WellaNor.Common.Utils;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace = "http://WellaNor.VMPS.Model")]
	public class EmailProfile : VrmEntity
	{
		#region MEMBERS
		#region SERVER
		[DataMember]
		public String Server { get; set; }
		#endregion

		#region PORT
		[DataMember]
		public Int32 Port { get; set; }
		#endregion

		#region SUBJECTPRODUCTNAME
		[DataMember]
		public String SubjectProductName { get; set; }
		#endregion

		#region DEFAULTFROMADDRESS
		[DataMember]
		public String DefaultFromAddress { get; set; }
		#endregion

		#region ENABLESSL
		[DataMember]
		public Boolean EnableSSL { get; set; }
		#endregion

		#region USESERVICECREDENTIALS
		[DataMember]
		public Boolean UseServiceCredentials { get; set; }
		#endregion

		#region CREDENTIALID
		/// <summary>
		/// CredentialID and Credential are independent members. GetNetworkCredential reads only
		/// Credential.
		/// </summary>
		[DataMember]
		public Guid CredentialID { get; set; }
		#endregion

		#region CREDENTIAL
		[DataMember]
		public Credential Credential { get; set; } 
		#endregion
		#endregion

		#region METHODS
		/// <summary>
		/// Returns a network credential object.
		/// </summary>
		public NetworkCredential GetNetworkCredential()
		{
			// Returns null rather than a credential with a blank user, so callers must handle
			// null.
			if (this.Credential == null || string.IsNullOrEmpty(this.Credential.UserName))
			{
				return null;
			}

			// The stored password goes through ScramblerHelpers.Unscramble before it reaches
			// NetworkCredential.
			String maybeUnscrambledPwd = ScramblerHelpers.Unscramble(this.Credential.Password);
			NetworkCredential retVal = new NetworkCredential(this.Credential.UserName, maybeUnscrambledPwd);

			// An empty domain is left unset instead of being copied over.
			if (!string.IsNullOrEmpty(this.Credential.Domain))
			{
				retVal.Domain = this.Credential.Domain;
			}

			return retVal;
		} 
		#endregion
	}
}
