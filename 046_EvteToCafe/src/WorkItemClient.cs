namespace EvteTo.Cafe
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using EvteTo.Cafe.ComponentRegistryTypes;
    using EvteTo.Cafe.WorkItemTypes;

    /// <summary>
    /// Defines the <see cref="WorkItemClient"/> which interacts with the actual endpoints exposed by the Work Item Service for CRUD operations.
    /// </summary>
    [EndpointTypeId("com.evteto.csp.core.cafe.workitem.api")]
    public class WorkItemClient : CafeServiceClientBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemClient"/> class.
        /// </summary>
        /// <param name="factory">The factory that created this client.</param>
        /// <param name="endpoint">The endpoint with which to create this client.</param>
        /// <param name="user">The credentials with which to connect to the service.</param>
        public WorkItemClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        #region Work Item CRUD APIs

        /// <summary>
        /// Get a list of WorkItem objects from Cafe.
        /// </summary>
        /// <returns>A list of WorkItemsObjects.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<WorkItem>> ListWorkItems()
        {
            // Relative URIs are resolved against the service endpoint held by the base client; a
            // leading '/' here would make the path root-relative instead.
            Uri getUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems"),
                                UriKind.Relative);
            // All pages of the collection are fetched through the paged helper, so the result is
            // the full list, not just the first page.
            return await this.GetPagedResource<WorkItem>(getUri);
        }

        /// <summary>
        /// Creates a WorkItem object in Cafe.
        /// </summary>
        /// <param name="workItemObject">New WorkItem object.</param>
        /// <returns>Returns a Guid that represents the id of the resource in Cafe.</returns>
        public async Task<Guid> CreateWorkItem(WorkItem workItemObject)
        {
            Uri createUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems"),
                                UriKind.Relative);

            Uri postLocationUri = await
                this.CreateResource<WorkItem>(createUri, workItemObject);

            // The new id is read from the last path segment of the Location URI returned by the
            // create call, so "workitems/0f8c.../" with a trailing slash would yield an empty-ish
            // segment and Guid parsing would throw FormatException; any non-Guid last segment
            // throws the same way.
            return new Guid(postLocationUri.Segments.Last());
        }

        /// <summary>
        /// Updates or Creates a WorkItem in Cafe. Creates a WorkItem in Cafe if it does not exist.
        /// </summary>
        /// <param name="workItemObject">WorkItem object to create or update.</param>
        /// <returns>Returns a boolean which indicates if it was created or updated.</returns>
        public async Task<bool> UpdateOrCreateWorkItem(WorkItem workItemObject)
        {
            // The target is chosen by workItemObject.Id alone, so a null workItemObject throws
            // NullReferenceException here before any request is made.
            Uri updateUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems/{0}", workItemObject.Id),
                                UriKind.Relative);
            return await this.PutResource<WorkItem>(updateUri, workItemObject);
        }

        /// <summary>
        /// Gets a WorkItem by Id.
        /// </summary>
        /// <param name="workItemId">Id of the WorkItem.</param>
        /// <returns>Returns a WorkItem object with the given workItemId.</returns>
        public async Task<WorkItem> GetWorkItem(Guid workItemId)
        {
            var getUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems/{0}", workItemId),
                                UriKind.Relative);
            // Uses the OrDefault variant, so a missing work item is expected to come back as the
            // default value rather than as an exception.
            return await this.GetResourceOrDefault<WorkItem>(getUri);
        }

        /// <summary>
        /// Deletes the WorkItem object with the Id.
        /// </summary>
        /// <param name="workItemId">Unique Id of the WorkItem object.</param>
        /// <returns>Returns a boolean that indicates if the operation was a success.</returns>
        public async Task<bool> DeleteWorkItem(Guid workItemId)
        {
            Uri deleteUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems/{0}", workItemId),
                                UriKind.Relative);
            return await this.DeleteResource(deleteUri);
        }

        /// <summary>
        /// Completes the WorkItem object with the Id.
        /// </summary>
        /// <param name="workItemId">Unique Id of the WorkItem object.</param>
        /// <param name="actionId">Name of action. Completed, etc.</param>
        /// <param name="comment">Comments.</param>
        /// <returns>Returns a boolean that indicates if the operation was a success.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public async Task<bool> CompleteWorkItem(Guid workItemId, string actionId, string comment = null)
        {
            // The actionId goes into the path unescaped, so an action name containing '/', '?' or
            // '#' changes which relative URI is requested.
            Uri completeUri = new Uri(
                 string.Format(CultureInfo.InvariantCulture, "workitems/{0}/actions/{1}", workItemId, actionId),
                 UriKind.Relative);

            // The work item id and action id are sent both in the path and in the body; both are
            // built from the same arguments so they cannot disagree.
            WorkItemActionComplete actionCompleteObject = new WorkItemActionComplete()
            {
                WorkItemId = workItemId,
                WorkItemActionId = actionId,
                Comments = comment
            };
            // The boolean reports whether the POST succeeded; it does not say which state the work
            // item ended in.
            return await this.PostResource<WorkItemActionComplete>(completeUri, actionCompleteObject);
        }

        /// <summary>
        /// Cancels the WorkItem object with the Id.
        /// </summary>
        /// <param name="workItemId">Unique Id of the WorkItem object.</param>
        /// <param name="comment">Comments.</param>
        /// <returns>Returns a boolean that indicates if the operation was a success.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public async Task<bool> CancelWorkItem(Guid workItemId, string comment = null)
        {
            Uri cancelUri = new Uri(
                string.Format(CultureInfo.InvariantCulture, "workitems/{0}/actions/cancel", workItemId),
                UriKind.Relative);

            // Cancel reuses the completion payload with the action id fixed to "CANCEL", while the
            // URI uses the lowercase "cancel" segment; the two are sent independently, so changing
            // one does not change the other.
            WorkItemActionComplete actionCancelObject = new WorkItemActionComplete()
            {
                WorkItemId = workItemId,
                WorkItemActionId = "CANCEL",
                Comments = comment
            };

            return await this.PostResource<WorkItemActionComplete>(cancelUri, actionCancelObject);
        }

        #endregion

        #region Work Item Type CRUD APIs

        /// <summary>
        /// Creates a WorkItemType object in Cafe.
        /// </summary>
        /// <param name="typeObject">New WorkItemType.</param>
        /// <returns>Returns an id of the new WorkItemType object.</returns>
        public async Task<string> CreateWorkItemType(WorkItemType typeObject)
        {
            Uri createUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems/types"),
                                UriKind.Relative);

            Uri postLocationUri = await this.CreateResource<WorkItemType>(createUri, typeObject);
            // Unlike work items, a type id is a string, so the last Location segment is returned
            // as is with no parsing; it may keep a trailing slash if the server sends one.
            return postLocationUri.Segments.Last();
        }

        /// <summary>
        /// Updates or Creates a WorkItemType in Cafe. Creates a WorkItemType in Cafe if it does not exist.
        /// </summary>
        /// <param name="typeObject">WorkItemType Object to create or update.</param>
        /// <returns>Returns a boolean which indicates if it was created or updated.</returns>
        public async Task<bool> UpdateOrCreateWorkItemType(WorkItemType typeObject)
        {
            // The PUT target comes from typeObject.Id; a null or empty Id formats to
            // "workitems/types/", which addresses the type collection rather than a single type.
            Uri updateUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems/types/{0}", typeObject.Id),
                                UriKind.Relative);
            return await this.PutResource<WorkItemType>(updateUri, typeObject);
        }

        /// <summary>
        /// Gets a WorkItemType by Id.
        /// </summary>
        /// <param name="workItemTypeId">Id of the WorkItemType.</param>
        /// <returns>Returns a WorkItemType object with the given workItemTypeId.</returns>
        public async Task<WorkItemType> GetWorkItemType(string workItemTypeId)
        {
            // The id is inserted into the path unescaped; a null workItemTypeId formats to
            // "workitems/types/", the collection path, rather than failing.
            Uri getuUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems/types/{0}", workItemTypeId),
                                UriKind.Relative);
            return await this.GetResourceOrDefault<WorkItemType>(getuUri);
        }

        /// <summary>
        /// Deletes the WorkItemType object with the Id.
        /// </summary>
        /// <param name="workItemTypeId">Unique Id of the WorkItemType object.</param>
        /// <returns>Returns a boolean that indicates if the operation was a success.</returns>
        public async Task<bool> DeleteWorkItemType(string workItemTypeId)
        {
            // As with the get call, a null or empty id would address "workitems/types/" instead of
            // one type, so callers must pass a real id.
            Uri deleteUri = new Uri(
                                string.Format(CultureInfo.InvariantCulture, "workitems/types/{0}", workItemTypeId),
                                UriKind.Relative);
            return await this.DeleteResource(deleteUri);
        }

        #endregion

    }
}
