/*
 * Defines the JSON shapes exchanged with the identity service. They cover principals, tenants and
 * subtenants with their roles, group membership edits, identity stores, membership and security
 * context queries, and principal lookup results. Json.NET maps each property to the key in its
 * JsonProperty attribute. Every list is created empty in the constructor and has a private setter,
 * so Json.NET fills that existing list when reading, and code adds to it rather than replacing it;
 * a new object is written with empty arrays, not nulls. Properties marked NullValueHandling.Ignore
 * are left out when null on writing, and keep their current value when the JSON holds null.
 */
namespace EvteTo.Cafe.AuthenticationTypes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// A principal (user or group) as "name" in "domain"; Id gives it as "name@domain".
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class PrincipalId
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }

        /// <summary>
        /// Not serialized; it is computed from Name and Domain on each read, so it follows later
        /// changes to either.
        /// </summary>
        [JsonIgnore]
        public string Id
        {
            get { return Authorization.PrincipalRef.FormPrincipalId(this.Name, this.Domain); }
        }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class Tenant
    {
        /// <summary>
        /// Written even when null, unlike Name, which is left out when null.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }
    }

    /// <summary>
    /// A subtenant (business group) of a tenant, with its roles.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class Subtenant
    {
        public Subtenant()
        {
            this.SubtenantRoles = new List<Role>();
        }

        /// <summary>
        /// A subtenant without an id is written with no "id" key at all.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "extensionData", NullValueHandling = NullValueHandling.Ignore)]
        public LiteralMap ExtensionData { get; set; }

        /// <summary>
        /// Because of NullValueHandling.Ignore, a JSON null here leaves the constructor's empty
        /// list in place instead of nulling it.
        /// </summary>
        [JsonProperty(PropertyName = "subtenantRoles", NullValueHandling = NullValueHandling.Ignore)]
        public IList<Role> SubtenantRoles { get; private set; }
    }

    /// <summary>
    /// A role of a subtenant (e.g. "CSP_CONSUMER") and the principals holding it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class Role
    {
        public Role()
        {
            this.Principals = new List<PrincipalId>();
        }

        /// <summary>
        /// Has no NullValueHandling, so a null reference is written as null.
        /// </summary>
        [JsonProperty(PropertyName = "scopeRoleRef")]
        public string ScopeRoleRef { get; set; }

        /// <summary>
        /// A JSON null keeps the empty list from the constructor, so Principals is not null after
        /// reading.
        /// </summary>
        [JsonProperty(PropertyName = "principals", NullValueHandling = NullValueHandling.Ignore)]
        public IList<PrincipalId> Principals { get; private set; }
    }

    /// <summary>
    /// Same JSON shape as Group, and as PrincipalId without its computed Id; the three are separate
    /// types and do not convert into each other.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class User
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class Group
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }
    }

    /// <summary>
    /// A group with users and groups to put in it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class UserGroupWrapper
    {
        /// <summary>
        /// Both lists start empty, so a wrapper with only ParentGroup set is written with empty
        /// users and groups arrays.
        /// </summary>
        public UserGroupWrapper()
        {
            this.Users = new List<User>();
            this.Groups = new List<Group>();
        }

        [JsonProperty(PropertyName = "parentGroup")]
        public Group ParentGroup { get; set; }

        [JsonProperty(PropertyName = "users")]
        public IList<User> Users { get; private set; }

        [JsonProperty(PropertyName = "groups")]
        public IList<Group> Groups { get; private set; }
    }

    /// <summary>
    /// A directory (identity store) of a tenant, addressed by its domain.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class IdentityStore
    {
        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }
    }

    /// <summary>
    /// Asks the memberships of principals on behalf of the current user.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class MembershipRequest
    {
        public MembershipRequest()
        {
            this.Principals = new List<PrincipalId>();
        }

        /// <summary>
        /// Not marked to ignore nulls, so an unset current user is sent as null.
        /// </summary>
        [JsonProperty(PropertyName = "currentUserId")]
        public PrincipalId CurrentUserId { get; set; }

        [JsonProperty(PropertyName = "principals")]
        public IList<PrincipalId> Principals { get; private set; }
    }

    /// <summary>
    /// The principals (the asked ones and their groups) and the subtenants they belong to.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class MembershipContext
    {
        /// <summary>
        /// Both lists start empty, so a membership answer lacking either key reads back with that
        /// list empty rather than null.
        /// </summary>
        public MembershipContext()
        {
            this.Principals = new List<PrincipalId>();
            this.Subtenants = new List<Subtenant>();
        }

        [JsonProperty(PropertyName = "principals")]
        public IList<PrincipalId> Principals { get; private set; }

        [JsonProperty(PropertyName = "subtenants")]
        public IList<Subtenant> Subtenants { get; private set; }
    }

    /// <summary>
    /// Memberships of principals with the permission ids they hold, tenant-wide and per subtenant.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class SecurityContextResult
    {
        /// <summary>
        /// Both parts start as empty objects, so code can read their lists on a new instance
        /// without null checks.
        /// </summary>
        public SecurityContextResult()
        {
            this.AuthoritiesContext = new PrincipalAuthorities();
            this.MembershipContext = new MembershipContext();
        }

        /// <summary>
        /// Unlike the lists, these have public setters: a missing key keeps the empty default,
        /// while an explicit JSON null replaces it with null.
        /// </summary>
        [JsonProperty(PropertyName = "authoritiesContext")]
        public PrincipalAuthorities AuthoritiesContext { get; set; }

        [JsonProperty(PropertyName = "membershipContext")]
        public MembershipContext MembershipContext { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class PrincipalAuthorities
    {
        /// <summary>
        /// Both lists start empty, so a result without scope data still writes both keys as empty
        /// arrays.
        /// </summary>
        public PrincipalAuthorities()
        {
            this.Authorities = new List<string>();
            this.ScopeAuthorities = new List<PrincipalScopeAuthorities>();
        }

        /// <summary>
        /// Permission ids held tenant-wide; those held within one subtenant are in
        /// ScopeAuthorities.
        /// </summary>
        [JsonProperty(PropertyName = "authorities")]
        public IList<string> Authorities { get; private set; }

        [JsonProperty(PropertyName = "scopeAuthorities")]
        public IList<PrincipalScopeAuthorities> ScopeAuthorities { get; private set; }
    }

    /// <summary>
    /// The permission ids held in one subtenant (scope).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class PrincipalScopeAuthorities
    {
        public PrincipalScopeAuthorities()
        {
            this.Authorities = new List<string>();
        }

        /// <summary>
        /// Null is written as null, since no NullValueHandling is set.
        /// </summary>
        [JsonProperty(PropertyName = "scope")]
        public Guid? Scope { get; set; }

        [JsonProperty(PropertyName = "authorities")]
        public IList<string> Authorities { get; private set; }
    }

    /// <summary>
    /// Has the same single principalId member as PrincipalResource; both wrap a PrincipalId under
    /// that key.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class PrincipalData
    {
        [JsonProperty(PropertyName = "principalId")]
        public PrincipalId PrincipalId { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class PrincipalResource
    {
        [JsonProperty(PropertyName = "principalId")]
        public PrincipalId PrincipalId { get; set; }
    }

    /// <summary>
    /// The answer for one principal of a lookup: what was asked, and the principal found (null when none).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class PrincipalValidationWrapper
    {
        [JsonProperty(PropertyName = "inputPrincipalId")]
        public PrincipalId InputPrincipalId { get; set; }

        /// <summary>
        /// A JSON null here sets the property to null, which is how a principal that was not found
        /// reads back.
        /// </summary>
        [JsonProperty(PropertyName = "principalData")]
        public PrincipalData PrincipalData { get; set; }
    }

    /// <summary>
    /// Outcome of checking principal names: those not found, and the ids of those found.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class PrincipalValidationResults
    {
        public PrincipalValidationResults()
        {
            this.InvalidPrincipals = new List<string>();
            this.NormalizedPrincipals = new List<string>();
        }

        /// <summary>
        /// These two properties carry no JsonProperty, so Json.NET uses the property names as the
        /// keys.
        /// </summary>
        public IList<string> InvalidPrincipals { get; private set; }

        /// <summary>
        /// Unlike InvalidPrincipals, this list has a public setter, so code may replace it as well
        /// as add to it.
        /// </summary>
        public IList<string> NormalizedPrincipals { get; set; }
    }

    /// <summary>
    /// The principals holding a role in one subtenant (no field of it is read here).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Identity service types")]
    public class SubtenantPrincipalsData
    {
    }
}
