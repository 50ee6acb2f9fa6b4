namespace EvteTo.Cafe.Authorization
{
    /// <summary>
    /// Well known roles that can be used to create users.
    /// </summary>
    public static class RoleTypes
    {
        /// <summary>
        /// Role kind names sent as exact strings; do not change the spelling.
        /// </summary>
        public const string ScopeRole = "ScopeRole";
        public const string SystemRole = "SystemRole";
        public const string TenantRole = "TenantRole";
        public const string RoleExtension = "RoleExtension";
    }
}
