namespace WellaNor.UcsModel
{
    /// <summary>
    /// Constants related to UcsPlugin's security model.
    /// </summary>
    public static class UcsModelSecurity
    {
        /// <summary>
        /// A role name which represents the user has permission to manage ucs blueprints.
        /// </summary>
        public const string ManageBlueprintRoleName = "Manage Blueprint";
    }
}
