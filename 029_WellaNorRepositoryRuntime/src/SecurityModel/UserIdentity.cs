namespace WellaNor.Repository.Runtime.SecurityModel
{
    using System.Collections.Generic;
    using System.DirectoryServices.AccountManagement;
    using System.Security.Principal;

    /// <summary>
    /// The caller of a request as the security providers see it: a Windows account (SID and group
    /// SIDs) or an SSO principal (name@domain, tenant and group principal ids).
    /// </summary>
    public class UserIdentity
    {
        public UserIdentity()
        {
            this.GroupSids = new List<string>();
        }

        /// <summary>
        /// The SID string of a Windows account, or the principal id of an SSO user.
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        public string Tenant { get; set; }

        public SecurityIdentifier Sid { get; set; }

        public List<string> GroupSids { get; set; }

        /// <summary>
        /// LocalSystem or NetworkService.
        /// </summary>
        public bool IsSystemAccount { get; set; }

        public bool IsSolutionUser { get; set; }

        public WindowsIdentity WindowsIdentity { get; set; }

        public UserPrincipal UserPrincipal { get; set; }

        /// <summary>
        /// The key of this identity's cached tasks: the same principal in another tenant is
        /// another entry.
        /// </summary>
        public string FindCacheKey()
        {
            return (this.Tenant ?? string.Empty) + "\\" + (this.Id ?? this.Name ?? string.Empty);
        }
    }
}
