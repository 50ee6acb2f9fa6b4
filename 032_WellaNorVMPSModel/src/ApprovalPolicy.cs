/*
 * Holds an approval policy's raw XML, its parsed approval configuration and its mail and
 * group-admin switches. AddApprovalGroup extends that configuration one group at a time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace = "http://WellaNor.VMPS.Model")]
	public class ApprovalPolicy : VrmEntityWithDescription
	{
		#region MEMBERS

		#region XMLCONFIGURATION
		[DataMember]
		public string XmlConfiguration { get; set; }
		#endregion

		#region VRMAPPROVALCONFIGURATION
		[DataMember]
		public VrmApprovalConfiguration ApprovalConfiguration { get; set; }
		#endregion

		#region USEGROUPADMIN
		[DataMember]
		public bool UseGroupAdmin { get; set; }
		#endregion

		#region EMAILOWNER
		[DataMember]
		public bool EmailOwner { get; set; }
		#endregion

		#region EMAILAPPROVERS
		[DataMember]
		public bool EmailApprovers { get; set; }
		#endregion

		#endregion

		#region METHODS
		/// <summary>
		/// Creates the configuration on first use, named after the policy. It then copies the
		/// existing group IDs, appends group.ID and stores a new array. For example, [a, b] plus c
		/// gives a fresh [a, b, c]. Duplicate IDs are not filtered, and a null group throws before
		/// the array changes.
		/// </summary>
		public void AddApprovalGroup(ApprovalGroup group)
		{
			if (ApprovalConfiguration == null)
			{
				ApprovalConfiguration = new VrmApprovalConfiguration();
				ApprovalConfiguration.Name = this.Name;
			}

			var vrmGroupIds = new List<Guid>();

			if (ApprovalConfiguration.VrmGroup != null && ApprovalConfiguration.VrmGroup.Length > 0)
			{
				foreach (var id in ApprovalConfiguration.VrmGroup)
				{
					vrmGroupIds.Add(id);
				}
			}

			vrmGroupIds.Add(group.ID);
			ApprovalConfiguration.VrmGroup = vrmGroupIds.ToArray();

		}
		#endregion
	}
}
