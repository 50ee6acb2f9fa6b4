/*
 * Serves ASP.NET profile properties from the repository's profile store. A read loads the user's
 * stored entries once and matches each requested property by name, taking strings as they are and
 * other types from their stored binary form. A write sends only changed, non-null values back, one
 * property at a time. The application name set in Initialize scopes every read and write, and the
 * profile service is resolved anew on each use. Bulk operations such as deleting, listing or
 * searching profiles throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using System.Web.Profile;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// The profile provider named in the portal's profile section (inherits UserProfile): the values are the repository
    /// profile's data (IProfileService, from the MVC resolver), keyed by property name; a user's first read creates the
    /// profile from the defaults.
    /// </summary>
    public class RepositoryProfileProvider : ProfileProvider
    {
        public override string ApplicationName { get; set; }

        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            // The applicationName attribute is taken out of config before base.Initialize sees it.
            // An absent or empty value falls back to "SelfService", so ApplicationName is never
            // null or empty once this method returns.
            ApplicationName = config == null ? null : config["applicationName"];
            if (config != null) config.Remove("applicationName");
            if (string.IsNullOrEmpty(ApplicationName)) ApplicationName = "SelfService";
            base.Initialize(name, config);
        }

        private static IProfileService ProfileService
        {
            // The service is resolved from the MVC resolver on every access rather than held, so
            // each read of this property may return a different instance.
            get { return DependencyResolver.Current.GetService<IProfileService>(); }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            // Both keys come from the profile context; a missing IsAuthenticated entry fails the
            // bool cast.
            var userName = (string)context["UserName"];
            var isAnonymous = !(bool)context["IsAuthenticated"];
            var data = ProfileService.GetProfile(userName, ApplicationName, isAnonymous, true).ProfileData;
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                // Stored keys are matched exactly. If several share a name the first wins, and a
                // property with no stored entry keeps its default.
                var stored = data.FirstOrDefault(d => d.Key == property.Name);
                if (stored != null)
                {
                    if (property.PropertyType == typeof(string)) value.PropertyValue = stored.Value;
                    else value.SerializedValue = stored.BinaryValue;
                    // Marked clean so that a save straight after a load writes nothing unless the
                    // caller changes the value.
                    value.IsDirty = false;
                }

                values.Add(value);
            }

            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            var userName = (string)context["UserName"];
            var isAnonymous = !(bool)context["IsAuthenticated"];
            foreach (SettingsPropertyValue value in collection)
            {
                // Unchanged values are skipped, and so is a value set to null, which leaves the
                // previously stored value in place.
                if (!value.IsDirty || value.PropertyValue == null) continue;
                var stored = value.Property.PropertyType == typeof(string) ? value.PropertyValue : value.SerializedValue;
                ProfileService.SetProfileData(userName, ApplicationName, isAnonymous, value.Name, stored, value.Property.PropertyType);
            }
        }

        public override int DeleteProfiles(ProfileInfoCollection profiles) { throw new NotSupportedException(); }
        public override int DeleteProfiles(string[] usernames) { throw new NotSupportedException(); }
        public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
        public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
        public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    }
}
