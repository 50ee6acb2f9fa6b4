namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using WellaNor.Web.Common.Models;
#pragma warning restore 1591

    /// <summary>
    /// Model for user actions.
    /// </summary>
    public class UserActionsModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserActionsModel"/> class.
        /// </summary>
        public UserActionsModel()
        {
            // Created here so callers can add entries without a null check; the property cannot be
            // replaced from outside.
            Items = new Dictionary<Guid, string>();
        }

        /// <summary>
        /// Gets or sets all the user actions.
        /// </summary>
        public IEnumerable<UserAction> AllUserActions { get; set; }

        /// <summary>
        /// Gets or sets the allowed user actions.
        /// </summary>
        public string AllowedUserActionsJson { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether actions are being shown in bulk (IE you can select more than one machine).
        /// </summary>
        public bool IsBulk { get; set; }

        /// <summary>
        /// Gets or sets the name of the user action collection.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the image path.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Gets the dictionary of items keyed by ID. For right now, only one value is used per ID. Used for bulk requests,
        /// where user selects more than 1 action for several machines.
        /// </summary>
        public IDictionary<Guid, string> Items { get; private set; }

        /// <summary>
        /// Gets the route for this action.
        /// </summary>
        /// <param name="userAction">The user action.</param>
        /// <returns>The route.</returns>
        public string GetActionRoute(UserAction userAction)
        {
            string route = userAction.ActionRoute;
            // Appends to an existing query string when the route already has one. For example,
            // "/m/Edit?x=1" becomes "/m/Edit?x=1&itemId=...".
            string actionDelimiter = route.Contains('?') ? "&" : "?";

            if (!IsBulk)
            {
                // Single mode targets one machine by the action's ItemId.
                return string.Format(CultureInfo.CurrentCulture, "{0}{1}itemId={2}", route, actionDelimiter, userAction.ItemId);
            }

            // Bulk mode sends only isBulk, formatted as "True", and no item ID; the selected
            // machines are carried separately, such as through Items.
            return string.Format(CultureInfo.CurrentCulture, "{0}{1}isBulk={2}", route, actionDelimiter, true);
        }
    }
}
