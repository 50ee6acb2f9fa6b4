#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

#endregion

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// BaseRepository
    /// </summary>
    /// <typeparam name="TItem">The type of the item.</typeparam>
    /// <typeparam name="TContext">The type of the context.</typeparam>
    public class BaseRepository<TItem, TContext> : IRepository<TItem> where TContext : RepositoryServiceContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:BaseRepository{TItem,TContext}"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        public BaseRepository(IBusinessSession session)
        {
            this.Session = session;
        }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        protected IBusinessSession Session { get; private set; }

        /// <summary>
        /// Gets the service context.
        /// </summary>
        /// <value>The service context.</value>
        protected TContext Context
        {
            get
            {
                // A null session gives a null context, and the members that use Context then throw
                // a NullReferenceException.
                return this.Session != null ? this.Session.GetContext<TContext>() : null;
            }
        }

        /// <summary>
        /// Gets the name of the entity set in the TContext that represents TItem.
        /// </summary>
        /// <value>The name of the entity set.</value>
        protected virtual string EntitySetName
        {
            get
            {
                return this.Context.GetEntitySetFromType(typeof(TItem));
            }
        }

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns>IServerBackedCollection TItem</returns>
        public virtual IServerBackedCollection<TItem> GetAll()
        {
            // Build query
            RepositoryServiceQuery<TItem> query = this.Context.CreateQuery<TItem>(this.EntitySetName);
            // The query is wrapped and returned without being run here, so callers can still add
            // Expand and Filter before it executes.
            return ServerBackedCollectionFactory.Create(query);
        }

        /// <summary>
        /// Gets the by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>TItem</returns>
        public virtual TItem GetById(object id)
        {
            // The base always returns the default; concrete repositories override this lookup by
            // id.
            return default(TItem);
        }

        /// <summary>
        /// Adds the item to its entity set; it is inserted when the session saves.
        /// </summary>
        public virtual void Add(TItem item)
        {
            this.Context.AddObject(this.EntitySetName, item);
        }

        /// <summary>
        /// Marks the item as changed, attaching it first when the context does not track it.
        /// </summary>
        public virtual void Update(TItem item)
        {
            this.Context.AttachIfNeeded(this.EntitySetName, item);
            this.Context.UpdateObject(item);
        }

        /// <summary>
        /// Marks the item for deletion, attaching it first when the context does not track it.
        /// </summary>
        public virtual void Delete(TItem item)
        {
            this.Context.AttachIfNeeded(this.EntitySetName, item);
            this.Context.DeleteObject(item);
        }

        /// <summary>
        /// Method for updating source items to point to the target items
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="sourceProperty"></param>
        /// <param name="target"></param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void UpdateLink<T>(T source, Expression<Func<T, object>> sourceProperty, object target, string targetEntitySetName, bool isNewLink = true)
        {
            if (target != null)
            {
                // The target is attached first so the context is tracking it before the link
                // refers to it.
                this.Context.AttachIfNeeded(targetEntitySetName, target);
                this.Context.SetLink<T>(source, sourceProperty, target);
            }
            else if (!isNewLink)
            {
                // A null target on an existing entity clears the link. For a new entity there is
                // nothing to clear, so the call is skipped.
                this.Context.SetLink<T>(source, sourceProperty, null);
            }
        }

        /// <summary>
        /// Updates the list links.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TListItem">The type of the list item.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="sourceListProperty">The source list property.</param>
        /// <param name="list">The list.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void UpdateListLinks<TSource, TListItem>(TSource source, Expression<Func<TSource, object>> sourceListProperty, Collection<TListItem> list, Expression<Func<TListItem, object>> listItemIdProperty, string listItemEntitySetName, bool isNew)
        {
            if (list != null)
            {
                // A snapshot is taken so the comparison works on a fixed list.
                var updatedList = list.ToList();
                // A new source has nothing stored yet, so the stored link set is not loaded and is
                // treated as empty.
                var existingList = (isNew ? 
                    null :
                    this.Context.LoadProperty<TSource>(source, sourceListProperty).Cast<TListItem>().ToList())
                    ?? new List<TListItem>();

                // Items are matched by their id value compared with Equals, not by reference; for
                // boxed ints, 5 equals 5.
                var getId = listItemIdProperty.Compile();

                // For each of the existing list items (Everything that is in our local copy *now*)
                foreach (TListItem existingItem in existingList)
                {
                    // Get id
                    object existingItemId = getId(existingItem);

                    // If the remote store doesn't have it, we have deleted the item, remove the link to it
                    if (!updatedList.Exists((updatedItem) => { return object.Equals(getId(updatedItem), existingItemId); }))
                    {
                        // Remove the link
                        this.Context.DeleteLink<TSource>(source, sourceListProperty, existingItem);
                    }
                }

                // For every list item we have now
                foreach (TListItem updatedItem in updatedList)
                {
                    // Get id
                    object updateItemId = getId(updatedItem);

                    // If there is not a corresponding item on the remote store, the user has added an item, add the link for it
                    if (!existingList.Exists((existingItem) => { return object.Equals(getId(existingItem), updateItemId); }))
                    {
                        // Attach item
                        this.Context.AttachIfNeeded(listItemEntitySetName, updatedItem);
                        // Only links are added or removed here; the list items themselves are
                        // never created or deleted.
                        this.Context.AddLink<TSource>(source, sourceListProperty, updatedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the child list.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TListItem">The type of the list item.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="sourceListProperty">The source list property.</param>
        /// <param name="list">The list.</param>
        /// <param name="listItemIdProperty">The list item id property.</param>
        /// <param name="setDefaultListItemId">The set default list item id.</param>
        /// <param name="listSourceProperty">The list source property.</param>
        /// <param name="listItemEntitySetName">Name of the list item entity set.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void UpdateChildList<TSource, TListItem>(TSource source, Expression<Func<TSource, object>> sourceListProperty, Collection<TListItem> list, Expression<Func<TListItem, object>> listItemIdProperty, Action<TListItem> setDefaultListItemId, Expression<Func<TListItem, object>> listSourceProperty, string listItemEntitySetName, bool isNew)
        {
            if (list != null)
            {
                var updatedList = list.ToList();
                // Unlike UpdateListLinks, deleted children are removed as objects, not just
                // unlinked.
                var existingList = isNew ? 
                    null : 
                    this.Context.LoadProperty<TSource>(source, sourceListProperty).Cast<TListItem>().ToList();

                var getId = listItemIdProperty.Compile();
                if (existingList != null)
                {
                    existingList.ForEach((existingItem) =>
                    {
                        // Get id
                        object existingItemId = getId(existingItem);

                        // If the remote store doesn't have it, we have deleted the item, delete the item
                        if (!updatedList.Exists((updatedItem) => { return object.Equals(getId(updatedItem), existingItemId); }))
                        {
                            // Delete the item
                            this.Context.DeleteObject(existingItem);
                        }
                    });
                }

                // For every list item we have now
                updatedList.ForEach((updatedItem) =>
                {
                    // Get id
                    object updateItemId = getId(updatedItem);

                    // If id is 0 or the other is undefined, assign the default value
                    if ((updateItemId == null) || (Convert.ToInt32(updateItemId) == 0))
                    {
                        // Items without an id receive a default id and are not added to the
                        // context here.
                        setDefaultListItemId(updatedItem);
                    }
                    else
                    {
                        // If there is not a corresponding item on the remote store (none for a new
                        // source), the user has added an item, add the item
                        if (existingList == null || !existingList.Exists((existingItem) => { return object.Equals(getId(existingItem), updateItemId); }))
                        {
                            // Add the item; the context tracks it from AddObject on, so the
                            // back-link to the parent is set after it.
                            this.Context.AddObject(listItemEntitySetName, updatedItem);
                            this.Context.SetLink<TListItem>(updatedItem, listSourceProperty, source);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Deletes all list items of the source item (the items themselves, not only the links).
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void DeleteChildList<TSource>(TSource source, Expression<Func<TSource, object>> sourceListProperty)
        {
            var list = this.Context.LoadProperty<TSource>(source, sourceListProperty).Cast<object>().ToList();

            foreach (var listItem in list)
            {
                this.Context.DeleteObject(listItem);
            }
        }

        /// <summary>
        /// Delete links to all list items from source item
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="sourceListProperty">The source list property.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void DeleteListLinks<TSource>(TSource source, Expression<Func<TSource, object>> sourceListProperty)
        {
            // This loads the current link set from the store before deleting each link.
            var list = this.Context.LoadProperty<TSource>(source, sourceListProperty);

            // For every list item
            foreach (var listItem in list)
            {
                // Delete the link
                this.Context.DeleteLink<TSource>(source, sourceListProperty, listItem);
            }
        }
    }
}
