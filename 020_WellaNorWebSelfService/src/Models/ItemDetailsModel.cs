/*
 * Pairs name-value item details with an optional action for seeing more.
 */
namespace WellaNor.Web.SelfService.Models {
    using WellaNor.Web.Common.Models;
    using System.Collections.Specialized;

    public class ItemDetailsModel {
        private NameValueCollection details = new NameValueCollection();

        /// <summary>
        /// Callers add entries to this one collection; the property cannot replace it.
        /// </summary>
        public NameValueCollection Details {
            get { return this.details; }
        }

        public UserAction MoreDetailsAction { get; set; }
    }
}
