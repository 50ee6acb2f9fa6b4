/*
 * Pairs one role name with the list of members who hold it; the static strings are the known role
 * names. IncludesEveryone reports whether any member equals "Everyone", ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class GroupSecurity
	{
        public static readonly string AdministratorRole = "Group Administrator";
        public static readonly string ApproverRole = "Approver";
        public static readonly string SupportRole = "VRM Support";
        public static readonly string UserRole = "VRM User";

		List<string> _members = new List<string>();

		public GroupSecurity()
		{
		}

		public GroupSecurity(string role)
		{
			Role = role;
		}

        public GroupSecurity(string role, IEnumerable<string> members)
        {
            Role = role;
            // A null members argument leaves the list empty.
            if(members != null)
                Members.AddRange( members);
        }
		[DataMember]
		public string Role { get; set; }

		[DataMember]
		public List<string> Members { get { return _members; } set { _members= value; } }

        public bool IncludesEveryone
        {
            get { return Members.FindIndex( x=> x.Equals("Everyone", StringComparison.InvariantCultureIgnoreCase)) >= 0; }
        }

	}
}
