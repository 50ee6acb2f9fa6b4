namespace EvteTo.Cafe.Authorization
{
    /// <summary>
    /// Codes the identity service puts in the "code" field of its JSON errors.
    /// </summary>
    public enum AuthErrorCodes
    {
        /// <summary>
        /// The group asked for does not exist in the tenant.
        /// </summary>
        GroupNotFound = 20404,
    }
}
