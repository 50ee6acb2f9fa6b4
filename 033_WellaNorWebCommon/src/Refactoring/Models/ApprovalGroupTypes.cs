namespace WellaNor.Web.Common.Refactoring.Models
{
    using System;

    /// <summary>
    /// Enumeration of possible types of approval groups
    /// SingleUse: Specifies whether the group of users can approve only one request.
    /// ReadOnly: Specifies whether the users in the group are restricted to creating new workflow requests, 
    ///     adding insertion points, and viewing 
    ///     workflow requests 
    /// InsertionPoint: Specifies whether the group of users make the final determination on an approved workflow request.
    ///     A workflow request can have more 
    ///     than one group of users with this assigned 
    ///     role, but not necessarily in the same approval policy.
    /// </summary>
    [Flags]
    public enum ApprovalGroupTypes
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Approval can only be performed once by group of users
        /// </summary>
        SingleUse = 1,
        /// <summary>
        /// Group of users cannot approve request
        /// </summary>
        ReadOnly = 2,
        /// <summary>
        /// Group of users make final determination on request
        /// </summary>
        InsertionPoint = 4
    }
}
