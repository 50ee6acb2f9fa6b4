/*
 * Declares one read and one write of role delegates, each given the caller's business session and
 * a scope name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Reads and updates the users a role is delegated to.
    /// </summary>
    public interface IRoleDelegationService
    {
        IEnumerable<RoleDelegation> GetRoleDelegates( Repositories.IBusinessSession session, string scopeName);
        /// <summary>
        /// Unlike the read, the update also names the role within the scope.
        /// </summary>
        void UpdateRoleDelegates( Web.Common.Repositories.IBusinessSession session, IEnumerable<RoleDelegation> roleDelegates, string scopeName, string roleName);
    }
}
