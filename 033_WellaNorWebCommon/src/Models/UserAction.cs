/*
 * Holds the data for one serializable user action: its text, group index, image, route, result
 * type and bulk flag. Identity is the UserActionId compared without regard to case, so actions
 * with ids "Edit" and "edit" are equal. AppendItems starts out true.
 */
using System;
using System.Globalization;

namespace WellaNor.Web.Common.Models
{
    [Serializable]
    public class UserAction
    {
        // Properties
        public string UserActionId { get; set; }
        public string Text { get; set; }

        public string Title
        {
            get
            {
                var textInfo = CultureInfo.CurrentCulture.TextInfo;
                // Recomputed on each read from Text in the current culture's title case; for
                // example, "delete machine" becomes "Delete Machine".
                return textInfo.ToTitleCase(Text);
            }
        }

        public int GroupIndex { get; set; }
        public string Image { get; set; }
        public string ActionRoute { get; set; }
        public UserActionResultType ResultType { get; set; }
        public bool IsBulkAllowed { get; set; }
        public object ItemId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether selected items should be appended to the query parameters.
        /// </summary>
        /// <value>
        /// 	<c>true</c> to append; otherwise, <c>false</c>.
        /// </value>
        public bool AppendItems
        {
            get { return appendItems; }
            set { appendItems = value; }
        }

        public override bool Equals(object obj)
        {
            var action = obj as UserAction;
            return action != null && string.Equals(action.UserActionId, UserActionId, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // A null or empty id falls back to the reference-based hash; otherwise the id is
            // lowercased before hashing.
            return string.IsNullOrEmpty(UserActionId) ? base.GetHashCode() : UserActionId.ToLower(CultureInfo.CurrentCulture).GetHashCode();
        }

        /// <summary>
        /// Backing field for AppendItems, initialised to true so selected items are appended unless
        /// this is turned off.
        /// </summary>
        private bool appendItems = true;
    }
}
