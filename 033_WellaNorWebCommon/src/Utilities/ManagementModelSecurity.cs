using System.Security.Principal;

namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// Security checks against the management model's tasks: the user's roles are the tasks it may perform.
    /// </summary>
    public static class ManagementModelSecurity
    {
        public static bool IsUserInRole(IPrincipal user, string taskName)
        {
            return user != null && !string.IsNullOrEmpty(taskName) && user.IsInRole(taskName);
        }
    }
}
