/*
 * Holds a list of items on which a user confirms an action, along with which of them are selected.
 * Two expressions supplied by the caller take a Guid id and a display text from each item.
 * Assigning Items selects every item by id, SelectedItems maps the posted ids back to items, and
 * SelectListItems builds the list entries. IdExpression has to be set before Items is assigned or
 * any item-based property is read.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Web.Mvc;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Utilities;

    public class ConfirmUserActionModel<T> : IConfirmUserActionModel
    {
        private IEnumerable<T> items;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "Nesting generics is not an issue since the nested generic represents a lambda expression and not a .NET type.")]
        public Expression<Func<T, Guid>> IdExpression { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "Nesting generics is not an issue since the nested generic represents a lambda expression and not a .NET type.")]
        public Expression<Func<T, string>> DisplayExpression { get; set; }

        public IEnumerable<T> Items
        {
            get
            {
                return this.items;
            }

            set
            {
                // Reassigning the same collection does nothing, so an existing selection is kept;
                // assigning null keeps the old SelectedItemIds.
                if (value != this.items)
                {
                    this.items = value;

                    var idSelector = this.IdExpression.Compile();

                    if (this.items != null)
                    {
                        // By default every item is selected. The ids form a deferred query over
                        // the items and are evaluated again on each enumeration.
                        this.SelectedItemIds = this.items.Select(idSelector);
                    }
                }
            }
        }

        public IEnumerable<Guid> SelectedItemIds { get; set; }

        public IEnumerable<T> SelectedItems
        {
            get
            {
                // Null rather than an empty list is returned when there are no items or no
                // selected ids.
                if (this.Items != null && this.Items.Any() && this.SelectedItemIds != null && this.SelectedItemIds.Any())
                {
                    var selector = this.IdExpression.Compile();
                    return this.Items.Where(i => this.SelectedItemIds.Contains(selector(i))).ToList();
                }

                return null;
            }
        }

        public IEnumerable<SelectListItem> SelectListItems
        {
            get
            {
                var selector = this.IdExpression.Compile();

                if (this.Items == null)
                {
                    return new List<SelectListItem>();
                }

                // For each item, its id converted to a string is passed along with
                // DisplayExpression to build the entry.
                return this.Items.ToSelectListItems(this.DisplayExpression, i => selector(i).ToString(), false);
            }
        }

        public string UserActionId { get; set; }

        public string TaskName { get; set; }

        public string ActionDisplayText { get; set; }

        public bool IsVolumeDeletionVisible { get; set; }

        public bool DeleteVolumes { get; set; }
    }
}
