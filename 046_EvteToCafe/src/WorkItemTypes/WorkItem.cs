using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.WorkItemTypes
{
    /// <summary>
    /// Specifies the details of a work item that the current user can fulfill and its response to the work item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass",
        Justification = "This contains an inner class.")]
    public class WorkItem
    {
        /// <summary>
        /// Assignees has a private setter, so Json.NET fills this list in place when reading; it
        /// must exist before deserialization or the "assignees" values are lost.
        /// </summary>
        public WorkItem()
        {
            // Starts empty rather than null so callers can add principals without a null check,
            // and so "assignees" serializes as an empty array, which DisallowNull accepts.
            this.Assignees = new List<WorkItemPrincipal>();
        }

        /// <summary>
        /// Gets the unique ID of this work item.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets a list of principals assigned to this work item. Typically these will be groups or users.
        /// </summary>
        [JsonProperty(PropertyName = "assignees", Required = Required.DisallowNull)]
        public IList<WorkItemPrincipal> Assignees { get; private set; }

        /// <summary>
        /// Gets the ID of the tenant this work item belongs to.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId", Required = Required.DisallowNull)]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets the unique ID of the entity To which this work item is for [e.g. a machine record ID]
        /// </summary>
        /// <remarks>This is application tied reference, which is provided during provisioning.</remarks>
        [JsonProperty(PropertyName = "callbackEntityId", Required = Required.DisallowNull)]
        public string CallbackEntityId { get; set; }

        /// <summary>
        /// Gets the type of this work item.
        /// </summary>
        [JsonProperty(PropertyName = "workItemType", Required = Required.DisallowNull)]
        public WorkItemType WorkItemType { get; set; }

        /// <summary>
        /// Gets the action that was applied to complete this work item. This will be null if uncompleted.
        /// </summary>
        [JsonProperty(PropertyName = "completeAction", NullValueHandling = NullValueHandling.Ignore)]
        public WorkItemAction CompleteAction { get; set; }

        /// <summary>
        /// Gets the data and time this item was completed. This will be null if it is not completed.
        /// </summary>
        [JsonProperty(PropertyName = "completedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CompletedDate { get; set; }

        /// <summary>
        /// Gets the date this work item was assigned. This will be null if it is either not assigned nor completed.
        /// </summary>
        [JsonProperty(PropertyName = "assignedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? AssignedDate { get; set; }

        /// <summary>
        /// Gets the date this work item was created.
        /// </summary>
        [JsonProperty(PropertyName = "createdDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets the date this work item was either assigned or completed. 
        /// If this work item is completed, this value is the value of CompletedDate.
        /// </summary>
        [JsonProperty(PropertyName = "assignedOrCompletedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets the Uri to a form that can be rendered to complete this work item. This will be null if there is no form.
        /// </summary>
        [JsonProperty(PropertyName = "formUrl", NullValueHandling = NullValueHandling.Ignore)]
        public Uri FormUri { get; set; }

        /// <summary>
        /// Gets the Service Id of the catalog item
        /// </summary>
        [JsonProperty(PropertyName = "serviceId", Required = Required.DisallowNull)]
        public string ServiceId { get; set; }

        /// <summary>
        /// The catalog request that produced this work item. DisallowNull means a JSON null here
        /// fails deserialization, but a missing property is still accepted and leaves this null.
        /// </summary>
        [JsonProperty(PropertyName = "workItemRequest", Required = Required.DisallowNull)]
        public WorkItemRequest WorkItemRequest { get; set; }

        /// <summary>
        /// The current status of the work item.
        /// </summary>
        [JsonProperty(PropertyName = "status", Required = Required.DisallowNull)]
        public string Status { get; set; }
    }
}
