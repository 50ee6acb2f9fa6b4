/*
 * Shows and saves the user's display preferences through IUserPreferencesService. The GET action
 * builds a model from the service's current theme, current view and option lists and returns it as
 * a partial view. The POST action checks that at least one machine detail was chosen, then writes
 * theme, view and details back and reports the outcome through ProcessAjaxResult.
 * LoadAvailableThemes returns the themes for a given view as JSON, for refreshing the theme list
 * when the view changes.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Mime;
    using System.Web.Caching;
    using System.Web.Mvc;
    using WellaNor.Web.Common.Services;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.Web.SelfService.Models;
    using WellaNor.Web.SelfService.Utilities;
    using T4MVC;

    [Authorize]
    [SiteMapFilter(SiteMapNodeKey = "UserPreferences")] // Menu option.
    public partial class UserPreferencesController : BaseController
    {
        public UserPreferencesController(IUserPreferencesService userPreferencesService)
        {
            UserPreferencesService = userPreferencesService;
        }

        protected IUserPreferencesService UserPreferencesService
        {
            get;
            set;
        }

        #region Actions
        public virtual ActionResult UserPreferences() 
        {
            var model = CreateModel();

            return PartialView(model);
        }

        [HttpPost]
        public virtual ActionResult UserPreferences(UserPreferencesModel model) 
        {
            // Collects validation messages; ProcessAjaxResult gets an empty list both after a
            // successful save and when the model is null, so a null model yields neither an error
            // nor an update.
            var errorMessages = new List<string>();
            
            if (model != null)
            {                
                if (model.MachineDetails == null || model.MachineDetails.Count() == 0)
                {
                    errorMessages.Add(Resources.Messages.MachineDetailsRequired);
                }
                else
                {
                    // Machine details are stored as one comma-joined string, e.g. ["A", "B"]
                    // becomes "A,B".
                    UserPreferencesService.UpdateUserProfile(model.CurrentTheme, model.CurrentView, string.Join(",", model.MachineDetails));
                }

            }

            return ProcessAjaxResult(errorMessages);
        }
        
        public virtual ActionResult LoadAvailableThemes(string selectedView)
        {
            var availableThemes = UserPreferencesService.GetAvailableThemesForView(selectedView);

            return Json(availableThemes, JsonRequestBehavior.AllowGet);
        }
        #endregion Actions

        #region Private Helpers
        private UserPreferencesModel CreateModel()
        {
            // Themes are looked up for the current view so the first theme list matches the
            // preselected view, the same lookup LoadAvailableThemes performs later for other
            // views.
            return new UserPreferencesModel()
            {
                CurrentTheme = UserPreferencesService.Theme,
                CurrentView = UserPreferencesService.View,                
                AvailableThemes = UserPreferencesService.GetAvailableThemesForView(UserPreferencesService.View),
                AvailableViews = UserPreferencesService.AvailableViews,
                AvailableMachineDetails = UserPreferencesService.AvailableMachineDetails
            };
        }
        #endregion Private Helpers
    }
}
