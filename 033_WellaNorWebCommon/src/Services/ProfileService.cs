/*
 * Loads and updates per-user profile settings, stored as text or binary entries for each user,
 * application and anonymity flag. GetProfile finds the profile or creates one seeded from a
 * default profile, and SetProfileData goes through GetProfile before writing one entry. Defaults
 * are chosen by the caller's role and scope: GetRoleAssignment picks the highest-ranked role from
 * identity tasks, GetGroupName maps that role to a single scope, and GetDefaultProfile looks up a
 * matching ProfileDefault. If none matches, it falls back to the Default/Default record, or to a
 * built-in one filled from AppSettings. Each method opens its own session from the injected
 * factory.
 */
namespace WellaNor.Web.Common.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using WellaNor.ProfileModel;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.Repository.SecurityModel;

    public class ProfileService : IProfileService
    {
        /// <summary>
        /// Serves as the fallback role name and group name, and as the group returned when a role
        /// has no single scope; it is compared ignoring case only when deciding whether to build
        /// the built-in defaults.
        /// </summary>
        private const string DefaultGroupNameConst = "Default";

        public ProfileService(IBusinessSessionFactory sessionFactory)
        {
            this.SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        public Profile GetProfile(string userName, string applicationName, bool isAnonymous, bool includeDefaults)
        {
            var session = this.SessionFactory.CreateSession(
                        new Tuple<Type, string[]>(typeof(WellaNor.ProfileModel.ProfileModelEntities), new[] { "Manage Profile" }));

            var profileRepository = session.GetRepository<Profile>();
            // A profile is identified by user name, application name and anonymity flag together,
            // so one user name can have separate anonymous and signed-in profiles; ProfileData is
            // expanded so the entries load with the profile.
            var p = profileRepository.GetAll().Expand(data => data.ProfileData).Filter(x => x.UserName == userName && x.ApplicationName == applicationName && x.IsAnonymous == isAnonymous).FirstOrDefault();

            // With no stored profile, a new one is created and saved at once, seeded only with the
            // default entries marked IsOverrideable, each flagged IsOverride; defaults that are
            // not overrideable are not copied.
            if (p == null)
            {
                var defaultProfile = this.GetDefaultProfile(applicationName);

                p = new Profile();
                p.UserName = userName;
                p.ApplicationName = applicationName;
                p.IsAnonymous = isAnonymous;
                p.LastActivity = DateTime.Now;
                p.LastUpdated = DateTime.Now;

                var profileData = new Collection<ProfileData>();
                foreach (var pd in defaultProfile.ProfileDataDefaults.Where(pd => pd.IsOverrideable))
                {
                    var d = new ProfileData();
                    d.Key = pd.Key;
                    d.Value = pd.Value;
                    d.BinaryValue = pd.BinaryValue;
                    d.IsOverride = true;
                    profileData.Add(d);
                }

                p.ProfileData = profileData;

                p.LastActivity = DateTime.Now;
                p.LastUpdated = DateTime.Now;

                profileRepository.Update(p);
                session.Save();
            }
            else
            {
                // Every read of an existing profile refreshes both timestamps and saves them.
                p.LastActivity = DateTime.Now;
                p.LastUpdated = DateTime.Now;
                profileRepository.Update(p);
                session.Save();

                // The defaults are merged after the save above: every default key the profile
                // lacks is added, overrideable or not, with IsOverride left unset. Keys are
                // compared with ==, so the match is case-sensitive.
                if (includeDefaults)
                {
                    var defaultProfile = this.GetDefaultProfile(applicationName);

                    foreach (var data in defaultProfile.ProfileDataDefaults)
                    {
                        var existing = p.ProfileData.FirstOrDefault(profileData => profileData.Key == data.Key);
                        if (existing == null)
                        {
                            var d = new ProfileData();
                            d.Key = data.Key;
                            d.Value = data.Value;
                            d.BinaryValue = data.BinaryValue;
                            p.ProfileData.Add(d);
                        }
                    }
                }
            }

            return p;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public void SetProfileData(string userName, string applicationName, bool isAnonymous, string key, object value, Type propertyType)
        {
            var session = this.SessionFactory.CreateSession(
                new Tuple<Type, string[]>(typeof(WellaNor.ProfileModel.ProfileModelEntities), new[] { "Manage Profile" }));

            var profileRepository = session.GetRepository<Profile>();
            // Passing false keeps the defaults out of p, but a missing profile is still created
            // and saved with its overrideable defaults before the key is written.
            var p = this.GetProfile(userName, applicationName, isAnonymous, false);

            // The key match is exact and case-sensitive. For string properties the value is stored
            // as text through ToString, so a null value throws; any other property type must
            // arrive as a byte array, or the cast throws InvalidCastException.
            var pd = p.ProfileData.Where(pdd => pdd.Key == key).FirstOrDefault();
            if (pd == null)
            {
                if (propertyType == typeof(string))
                {
                    pd = new ProfileData();
                    pd.Key = key;
                    pd.Value = value.ToString();
                }
                else
                {
                    pd = new ProfileData();
                    pd.Key = key;
                    pd.BinaryValue = (byte[])value;
                }

                p.ProfileData.Add(pd);
            }
            else
            {
                if (propertyType == typeof(string))
                {
                    pd.Value = value.ToString();
                }
                else
                {
                    pd.BinaryValue = (byte[])value;
                }
            }

            profileRepository.Update(p);
            session.Save();
        }

        private ProfileDefault GetDefaultProfile(string applicationName)
        {
            // The role-specific lookup runs first. With no role, or with no ProfileDefault for
            // that application, role and group, the code falls back to Default/Default. Because
            // GetMatchingDefaultProfile builds a profile for Default/Default when none is stored,
            // this method does not return null.
            var roleAssignment = this.GetRoleAssignment();
            var defaultProfile = roleAssignment == null ? null : this.GetMatchingDefaultProfile(applicationName, roleAssignment.RoleName, this.GetGroupName(roleAssignment));

            if (defaultProfile == null)
            {
                defaultProfile = this.GetMatchingDefaultProfile(applicationName, DefaultGroupNameConst, DefaultGroupNameConst);
            }

            return defaultProfile;
        }

        private ProfileDefault GetMatchingDefaultProfile(string applicationName, string roleName, string groupName)
        {
            var session = this.SessionFactory.CreateSession(
new Tuple<Type, string[]>(typeof(WellaNor.ProfileModel.ProfileModelEntities), new[] { "Manage Profile" }));

            var profileDefaultRepository = session.GetRepository<ProfileDefault>();
            var defaultProfile = profileDefaultRepository.GetAll().Expand(pd => pd.ProfileDataDefaults).Filter(pd => pd.GroupName == groupName && pd.RoleName == roleName && pd.ApplicationName == applicationName).FirstOrDefault();

            if (defaultProfile == null)
            {
                // Only a Default/Default request, ignoring case, gets a built-in profile with
                // three overrideable entries, View, Theme and MachineDetails, taken from
                // AppSettings; this object is built here and not saved. Any other role or group
                // with no stored record returns null, so the caller can fall back.
                if (groupName.Equals(DefaultGroupNameConst, StringComparison.OrdinalIgnoreCase) && roleName.Equals(DefaultGroupNameConst, StringComparison.OrdinalIgnoreCase))
                {
                    defaultProfile = new ProfileDefault
                        {
                            ApplicationName = applicationName,
                            GroupName = DefaultGroupNameConst,
                            RoleName = DefaultGroupNameConst,
                            ProfileDataDefaults = new Collection<ProfileDataDefault>
                            { 
                                new ProfileDataDefault
                                {
                                    Key = "View",
                                    Value = AppSettings.View,
                                    IsOverrideable = true
                                },
                                new ProfileDataDefault
                                {
                                    Key = "Theme",
                                    Value = AppSettings.Theme,
                                    IsOverrideable = true
                                },
                                new ProfileDataDefault
                                {
                                    Key = "MachineDetails",
                                    Value = AppSettings.AvailableMachineDetails,
                                    IsOverrideable = true
                                }
                            }
                        };
                }
                else
                {
                    return null;
                }
            }

            return defaultProfile;
        }

        private string GetGroupName(RoleAssignement roleAssignement)
        {
            var session = this.SessionFactory.CreateSession(
                new Tuple<Type, string[]>(typeof(SecurityModelContext), new string[0]));

            // The tasks are loaded in full and filtered in memory. Distinct on the anonymous type
            // compares by value, so each scope of this role appears once. Example: tasks in scopes
            // A, A and B give two scopes, so the group is Default; tasks only in A give A.
            var defaultScopes = session.GetRepository<IdentityTask>().GetAll().ToList().Where(it => it.ApplicationName == "VMPS" && it.RoleAssignmentName == roleAssignement.RoleName).Select(it => new { ScopeName = it.ScopeName, RoleName = it.RoleAssignmentName }).Distinct().ToList();

            if (defaultScopes.Count == 1)
            {
                return defaultScopes[0].ScopeName;
            }
            else
            {
                return DefaultGroupNameConst;
            }
        }

        private RoleAssignement GetRoleAssignment()
        {
            var session = this.SessionFactory.CreateSession(
                new Tuple<Type, string[]>(typeof(SecurityModelContext), new string[0]));

            // Sorting by role name first makes ties in RoleLevel resolve alphabetically, since the
            // later OrderBy is stable. For example, Approver (3) beats VRM User (5), and two
            // unrecognised roles, both level 6, go to whichever name sorts first.
            var identityTasks = session.GetRepository<IdentityTask>().GetAll().ToList().Where(it => it.ApplicationName == "VMPS").OrderBy(it => it.RoleAssignmentName).Distinct();

            var roles = identityTasks.Select(roleAssignmentName => new RoleAssignement(roleAssignmentName.RoleAssignmentName)).ToList();

            // The lowest RoleLevel wins, so a user holding several roles gets defaults for their
            // highest role; null when no "VMPS" identity tasks exist, which makes
            // GetDefaultProfile use the Default profile.
            return roles.OrderBy(ra => ra.RoleLevel).FirstOrDefault();
        }

        /// <summary>
        /// Ranks a role by name, where a lower RoleLevel means a higher role.
        /// </summary>
        internal class RoleAssignement
        {
            /// <summary>
            /// A new table is built for each instance. Keys are matched exactly, so a name that
            /// differs only in case counts as unknown.
            /// </summary>
            private readonly Dictionary<string, int> roleData = new Dictionary<string, int>
                    {
                        {"VRM Administrator",                         0}, // highest role
                        {"Enterprise Administrator",                  1},
                        {"Group Administrator",                       2},
                        {"Approver",                                  3},
                        {"VRM Support",                               4},
                        {"VRM User",                                  5},
                        {"User With UI Access",                       6}, // lowest role
                    };

            public RoleAssignement(string name)
            {
                this.RoleName = name;
            }

            public string RoleName { get; set; }

            public int RoleLevel
            {
                get
                {
                    // Unknown names get level 6, tied with User With UI Access, so any listed role
                    // above that level wins over an unrecognised one.
                    if (!roleData.ContainsKey(RoleName))
                    {
                        return 6;
                    }

                    return roleData[RoleName];
                }
            }
        }
    }
}
