/*
 * Contract for the current user's display preferences. It offers select-list choices for theme,
 * view and machine details, reports the theme and view now in effect, and stores all three choices
 * in one update that returns the resulting UserProfile.
 */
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

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// The current user's theme, view and machine-detail preferences.
    /// </summary>
    public interface IUserPreferencesService
    {
        IEnumerable<SelectListItem> AvailableThemes { get; }
        IEnumerable<SelectListItem> AvailableMachineDetails { get; }
        IEnumerable<SelectListItem> AvailableViews { get; }
        string Theme { get; }
        string View { get; }
        /// <summary>
        /// Theme choices are asked for per view, so the theme list can differ between views.
        /// </summary>
        IEnumerable<SelectListItem> GetAvailableThemesForView(string view);
        UserProfile UpdateUserProfile(string theme, string view, string machineDetails);
    }
}
