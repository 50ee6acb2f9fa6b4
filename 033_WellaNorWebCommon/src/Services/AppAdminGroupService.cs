using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Responsible for interacting with VPX AppAdminGroups.  Abstracts implementation details 
    /// for services that need to get/add/delete AppAdminGroups.
    /// </summary>
    public class AppAdminGroupService : IAppAdminGroupService
    {
        /// <summary>
        /// Label keys are this prefix plus the role name with spaces turned to underscores, for
        /// example "VRM Administrator" becomes "AppAdminGroup_VRM_Administrator".
        /// </summary>
        private const string AddAdminGroupResourcePrefix = "AppAdminGroup_";

        /// <summary>
        /// Creates a new instance of <see cref="AppAdminGroupService"/>
        /// </summary>
        /// <param name="sessionFactory">An <see cref="IBusinessSessionFactory"/> to be used for 
        /// interacting with VPX business logic</param>
        public AppAdminGroupService(IBusinessSessionFactory sessionFactory, IUserService userService)
        {
            SessionFactory = sessionFactory;
            UserService = userService;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }
        protected IUserService UserService { get; set; }

        /// <summary>
        /// Gets all of the app admin groups.  App admin groups are a type of group 
        /// role assignments. 
        /// </summary>
        /// <returns>A collection of the AppAdminGroups</returns>
        public virtual IEnumerable<AppAdminGroup> GetAllAppAdminGroups()
        {
            return GetAllAppAdminGroups(null);
        }

        /// <summary>
        /// Gets all of the app admin groups.  App admin groups are a type of group 
        /// role assignments. 
        /// </summary>
        /// <returns>A collection of the AppAdminGroups</returns>
        public virtual IEnumerable<AppAdminGroup> GetAllAppAdminGroups(string user)
        {
            // A null or empty user uses the default session; otherwise the session is created for
            // that user.
            IBusinessSession session = string.IsNullOrEmpty(user) ? SessionFactory.CreateSession() : SessionFactory.CreateSessionForUser(user);
            var context = session.GetContext<SecurityModelContext>();
            var scope = context.GetScope("VMPS", "ManagementModel");
            // Only these two built-in role names are returned, so other role assignments in the
            // scope never appear as admin groups.
            var roleAssignments = scope.RoleAssignments.Where(ra => ra.Name == "AccessControlAdmin" || ra.Name == "VRM Administrator");
            // Fetched once and reused for every group instead of once per role.
            NTAccount everyoneAccount = this.UserService.GetEveryoneAccount();
            var appAdminGroups = new List<AppAdminGroup>();
            foreach (var roleAssignment in roleAssignments)
            {
                var appAdminGroup = AppAdminGroupService.CreateAppAdminGroupFromRoleAssignment(roleAssignment, everyoneAccount);
                appAdminGroups.Add(appAdminGroup);
            }

            return appAdminGroups;
        }

        /// <summary>
        /// Gets an AppAdminGroup by role name
        /// </summary>
        /// <param name="roleName">The name of the RoleAssignment</param>
        /// <returns>The AppAdminGroup for the RoleAssignment</returns>
        public virtual AppAdminGroup GetAppAdminGroup(string roleName)
        {
            IBusinessSession session = SessionFactory.CreateSession();
            var context = session.GetContext<SecurityModelContext>();
            // Returns null when the role does not exist in this scope.
            var roleAssignment = context.GetRoleAssignment("VMPS", "ManagementModel", roleName);
            if (roleAssignment != null)
            {
                return AppAdminGroupService.CreateAppAdminGroupFromRoleAssignment(roleAssignment, this.UserService.GetEveryoneAccount());
            }

            return null;
        }

        /// <summary>
        /// Updates an app admin group.  This only supports updating the members of the appAdminGroup, 
        /// since it is a fixed creatin built-in.
        /// </summary>
        /// <param name="appAdminGroup">The existing AppAdminGroup to update</param>
        public virtual void UpdateAppAdminGroup(AppAdminGroup appAdminGroup)
        {
            // Validation runs first because it normalizes the member list that is then saved.
            this.ValidateAppAdminGroup(appAdminGroup);

            IBusinessSession session = SessionFactory.CreateSession();
            var context = session.GetContext<SecurityModelContext>();
            // The member list replaces the role's users as a whole, so anyone left out is removed.
            context.SynchronizeUsersInRoleAssignment("VMPS", "ManagementModel", appAdminGroup.RoleName, appAdminGroup.Members);
            session.Save();
        }

        private static AppAdminGroup CreateAppAdminGroupFromRoleAssignment(RoleAssignment roleAssignment, NTAccount everyoneAccount)
        {
            // Names are kept as stored; IncludesEveryone compares them exactly with the everyone
            // account's string form.
            var members = roleAssignment.Identities.Select(i => i.Name).ToList();
            // Spaces in role names are not valid in resource keys, so they become underscores
            // before the lookup.
            var resourceKey = roleAssignment.Name.Replace(' ', '_');
            return new AppAdminGroup
            {
                DisplayName = CommonLabels.ResourceManager.GetString(AppAdminGroupService.AddAdminGroupResourcePrefix + resourceKey),
                RoleName = roleAssignment.Name,
                Description = CommonLabels.ResourceManager.GetString(AppAdminGroupService.AddAdminGroupResourcePrefix + resourceKey + "_desc"),
                IncludesEveryone = members.Contains(everyoneAccount.ToString()),
                Members = members
            };
        }

        private void ValidateAppAdminGroup(AppAdminGroup appAdminGroup)
        {
            if (appAdminGroup == null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[]
                        {
                            ValidationMessages.CannotFindAppAdminGroup,
                        }
                };
            }

            var members = appAdminGroup.Members;
            // Saving an empty VRM Administrator group is refused; the access control group may be
            // emptied.
            if (appAdminGroup.RoleName == "VRM Administrator" && members.Count() == 0)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[]
                        {
                            ValidationMessages.MustBeOneAdmin,
                        }
                };
            }

            // Normalized names are written back to the group so the synchronize step saves them,
            // not the raw input.
            members = this.UserService.ValidateAndNormalizeUsers(members);
            appAdminGroup.Members = members;
        }
    }
}
