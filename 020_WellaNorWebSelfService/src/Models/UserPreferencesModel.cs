/*
 * Carries a user's display preferences between controller and view. It holds the chosen theme and
 * view as strings, the select-list choices for each, and the chosen machine detail names alongside
 * their available options.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace WellaNor.Web.SelfService.Models
{
    public class UserPreferencesModel
    {
        public string CurrentTheme { get; set; }

        public string CurrentView { get; set; }

        public IEnumerable<SelectListItem> AvailableThemes { get; set; }

        public IEnumerable<SelectListItem> AvailableViews { get; set; }

        public IEnumerable<SelectListItem> AvailableMachineDetails { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<string> MachineDetails { get; set; }
    }
}
