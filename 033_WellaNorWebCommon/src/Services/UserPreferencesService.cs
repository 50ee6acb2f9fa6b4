/*
 * Builds select-list options for themes, views and machine details from application settings, and
 * resolves the current user's theme and view, falling back to the site-wide settings. The user's
 * profile is cached in session state under the key "SelfServiceUserProfile". GetUserProfile reads
 * that entry or creates the profile from the ASP.NET profile provider for an authenticated user.
 * UpdateUserProfile saves changes and writes the profile back under the same key, so later Theme
 * and View reads see the update without reloading. Option texts for the theme and view that match
 * the site defaults get a " (Default)" suffix.
 */
#define CODE_ANALYSIS

namespace WellaNor.Web.Common.Services
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Profile;
    using WellaNor.Web.Common.Configuration;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.Web.Common.Models;

    public class UserPreferencesService : IUserPreferencesService
    {
        /// <summary>
        /// Gets the available themes.
        /// </summary>
        /// <value>The available themes.</value>
        public virtual IEnumerable<SelectListItem> AvailableThemes
        {
            get
            {
                // Options are sorted by their display text, which includes any " (Default)"
                // suffix, not by the underlying name.
                var themes = AppSettings.AvailableCustomThemes;

                //display the themes alphabetically
                return themes.Select(t => new SelectListItem
                                                {
                                                    Text = GetThemeDisplayText(t.Name, t.DisplayName),
                                                    Value = t.Name
                                                })
                            .OrderBy(s => s.Text)
                            .ToArray();
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Web.Mvc.SelectListItem.set_Text(System.String)")]
        public virtual IEnumerable<SelectListItem> AvailableMachineDetails
        {
            get
            {
                // Both the configured list and the user's saved list are comma-separated. Matching
                // is exact per item: with setting "A,B" and profile "B", only B is marked
                // selected.
                var details = AppSettings.AvailableMachineDetails.Split(',');
                var selectedMachineDetails = GetUserProfile().MachineDetails.Split(',');

                return details.Select(detail => {
                    // The label comes from the global "Labels" resource for the current thread
                    // culture. When no string resource exists, the raw setting item is shown
                    // instead.
                    var text = HttpContext.GetGlobalResourceObject("Labels", detail, Thread.CurrentThread.CurrentCulture) as string;

                    text = text ?? detail;

                    return new SelectListItem
                        {
                            Text = text,
                            Value = detail,
                            Selected = selectedMachineDetails.Contains(detail)
                        };
                    }).ToList();
            }
        }

        /// <summary>
        /// Gets the available views.
        /// </summary>
        /// <value>The available views.</value>
        public virtual IEnumerable<SelectListItem> AvailableViews
        {
            get
            {
                var views = AppSettings.AvailableCustomViews.ToList();

                //display the views alphabetically
                return views.Select(
                    v => new SelectListItem
                             {
                                 Text = GetViewDisplayText(v.Name, v.DisplayName),
                                 Value = v.Name
                             })
                    .OrderBy(s => s.Text)
                    .ToArray();
            }
        }

        /// <summary>
        /// Gets the user's theme.
        /// </summary>
        /// <value>The user_theme.</value>
        public virtual string Theme
        {
            get
            {
                UserProfile userProfile = null;
                // Per-user preferences are consulted only when this setting is on. Otherwise the
                // site theme is always returned.
                if (AppSettings.UserPreferences)
                {
                    var user = HttpContext.Current.User;
                    if (HttpContext.Current.Session != null
                        && user != null
                        && user.Identity.IsAuthenticated)
                    {
                        // The session copy is tried first. GetUserProfile creates the profile and
                        // caches it in session when it is missing.
                        userProfile = HttpContext.Current.Session["SelfServiceUserProfile"] as UserProfile
                                ?? GetUserProfile();
                    }
                }

                // The profile is null when preferences are off, there is no session, the user is
                // anonymous, or no UserProfile could be created. In all of these cases the site
                // default applies.
                if (userProfile == null)
                {
                    return AppSettings.Theme;
                }

                return userProfile.Theme;
            }
        }

        /// <summary>
        /// Gets the user's view.
        /// </summary>
        /// <value>The user_view.</value>
        public virtual string View
        {
            get
            {
                UserProfile userProfile = null;
                // Same resolution as Theme: session profile, then a created profile, then the
                // site-wide view.
                if (AppSettings.UserPreferences)
                {
                    var user = HttpContext.Current.User;
                    if (HttpContext.Current.Session != null
                        && user != null
                        && user.Identity.IsAuthenticated)
                    {
                        userProfile = HttpContext.Current.Session["SelfServiceUserProfile"] as UserProfile
                                ?? GetUserProfile();
                    }
                }

                if (userProfile == null)
                {
                    return AppSettings.View;
                }

                return userProfile.View;
            }
        }

        /// <summary>
        /// Gets the themes available for view.
        /// </summary>
        /// <param name="view">The view.</param>
        public virtual IEnumerable<SelectListItem> GetAvailableThemesForView(string view)
        {
            return AvailableThemes;
        }

        /// <summary>
        /// Updates the user profile.
        /// </summary>
        /// <param name="theme">The theme.</param>
        /// <param name="view">The view.</param>
        /// <param name="machineDetails">The machine details.</param>
        public virtual UserProfile UpdateUserProfile(string theme, string view, string machineDetails)
        {
            var userProfile = GetUserProfile();
            if (userProfile != null)
            {
                // A null theme keeps the stored theme.
                if (theme != null)
                {
                    userProfile.Theme = theme;
                }

                // A null view does not keep the stored view. It resets it to an empty string.
                userProfile.View = (view != null) ? view : string.Empty;

                if (machineDetails != null)
                {
                    userProfile.MachineDetails = machineDetails;
                }

                // The profile is persisted through the profile provider, then placed in session so
                // the Theme and View getters return the new values in this session.
                userProfile.Save();
                HttpContext.Current.Session["SelfServiceUserProfile"] = userProfile;
            }

            // Returns null, with nothing saved, when no profile could be obtained.
            return userProfile;
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        protected virtual UserProfile GetUserProfile()
        {
            var session = HttpContext.Current.Session;
            var userProfile = session["SelfServiceUserProfile"] as UserProfile;
            if (userProfile == null)
            {
                var user = HttpContext.Current.User;
                if (user != null && user.Identity.IsAuthenticated)
                {
                    // The profile is created for the authenticated user's name. If the provider's
                    // profile type is not UserProfile, the cast yields null, nothing is cached,
                    // and the next call tries again.
                    userProfile = ProfileBase.Create(user.Identity.Name) as UserProfile;
                    if (userProfile != null)
                    {
                        session["SelfServiceUserProfile"] = userProfile;
                    }
                }
            }

            return userProfile;
        }

        protected virtual string GetThemeDisplayText(string theme, string themeDisplayName)
        {
            // A non-empty display name wins over the name. For example, theme "blue" with display
            // name "Ocean" and site theme "Blue" matches case-insensitively, giving "Ocean
            // (Default)".
            var themeText = !string.IsNullOrEmpty(themeDisplayName) ? themeDisplayName : theme;
            if (!string.Equals(AppSettings.Theme, theme, System.StringComparison.OrdinalIgnoreCase))
            {
                return themeText;
            }
            return themeText + " (Default)";
        }

        protected virtual string GetViewDisplayText(string view, string viewDisplayName)
        {
            // The same rule as for themes: a display name is preferred, and the suffix is added
            // when the name equals the site view, ignoring case.
            var viewText = !string.IsNullOrEmpty(viewDisplayName) ? viewDisplayName : view;
            if (!string.Equals(AppSettings.View, view, System.StringComparison.OrdinalIgnoreCase))
            {
                return viewText;
            }

            return viewText + " (Default)";
        }
    }
}
