/*
 * Holds a storage array's management endpoint, clone-software flag and credential, with Name and
 * Description inherited.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace="http://WellaNor.VMPS.Model")]
    public class StorageArray : VrmEntityWithDescription
	{
		#region MEMBERS

		#region MANAGEMENTENDPOINT
		[DataMember]
		public string ManagementEndpoint { get; set; }
		#endregion

		#region ISFILECLONESOFTWAREINSTALLED
		[DataMember]
		public bool IsFileCloneSoftwareInstalled { get; set; }
		#endregion

        #region CREDENTIAL
        [DataMember]
        public Credential Credential { get; set; }

		/// <summary>
		/// Does the same as assigning Credential directly.
		/// </summary>
		public void SetCredential(Credential cr)
		{
			this.Credential = cr;
		}
        #endregion
		#endregion
	}
}
