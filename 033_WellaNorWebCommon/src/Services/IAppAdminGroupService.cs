/*
 * Reads app admin groups, either all of them or those for a user string, fetches one by role name
 * and writes one back through UpdateAppAdminGroup; no create or delete is declared.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    public interface IAppAdminGroupService
    {
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<AppAdminGroup> GetAllAppAdminGroups();
        IEnumerable<AppAdminGroup> GetAllAppAdminGroups(string user);
        AppAdminGroup GetAppAdminGroup(string roleName);
        void UpdateAppAdminGroup(AppAdminGroup appAdminGroup);
    }
}
