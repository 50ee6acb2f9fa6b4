/*
 * Client-side data service types for the tracking model: a context with one query property and one
 * add method per entity set, and the entity classes those sets carry. Each query and add method
 * names its entity set by a string literal that has to match the server's set name, so a mismatch
 * shows up only when a request is sent. Entities added here are sent by the context's SaveChanges,
 * as RepoAuditing does with an audit item and its properties.
 */
namespace WellaNor.Repository.TrackingModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// Client context of the repository's TrackingModel (tracking log and audit log); the server
    /// side is WellaNor.Repository.Runtime.TrackingModel.
    /// </summary>
    public class TrackingModelEntities : RepositoryServiceContext
    {
        /// <summary>
        /// The service root goes straight to the base context; no check is made here.
        /// </summary>
        public TrackingModelEntities(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        public RepositoryServiceQuery<TrackingLogItem> TrackingLogItems
        {
            // Each read of the property builds a new query object, so composing on one query does
            // not change another.
            get { return new RepositoryServiceQuery<TrackingLogItem>(this, "TrackingLogItems"); }
        }

        public RepositoryServiceQuery<TrackingCategory> TrackingCategories
        {
            get { return new RepositoryServiceQuery<TrackingCategory>(this, "TrackingCategories"); }
        }

        public RepositoryServiceQuery<AuditLogItem> AuditLogItems
        {
            get { return new RepositoryServiceQuery<AuditLogItem>(this, "AuditLogItems"); }
        }

        public RepositoryServiceQuery<AuditLogItemProperty> AuditLogItemProperties
        {
            get { return new RepositoryServiceQuery<AuditLogItemProperty>(this, "AuditLogItemProperties"); }
        }

        public void AddToTrackingLogItems(TrackingLogItem value)
        {
            // Uses the same set name as the TrackingLogItems query, so added items land in the set
            // that query reads.
            this.AddObject("TrackingLogItems", value);
        }

        public void AddToTrackingCategories(TrackingCategory value)
        {
            this.AddObject("TrackingCategories", value);
        }

        public void AddToAuditLogItems(AuditLogItem value)
        {
            // RepoAuditing calls this before linking properties, so the item is tracked when
            // SetLink needs it.
            this.AddObject("AuditLogItems", value);
        }

        public void AddToAuditLogItemProperties(AuditLogItemProperty value)
        {
            this.AddObject("AuditLogItemProperties", value);
        }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class TrackingLogItem
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string MachineName { get; set; }
        /// <summary>
        /// A short, so severity values are limited to -32768 through 32767.
        /// </summary>
        [DataMember] public short Severity { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public DateTime LogDatetimeLocal { get; set; }
        /// <summary>
        /// The suffix is UTC here but Utc on AuditLogItem; each name is its own data member, so the
        /// two must be kept as they stand.
        /// </summary>
        [DataMember] public DateTime LogDatetimeUTC { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string StackTrace { get; set; }
        [DataMember] public string InstanceName { get; set; }
        /// <summary>
        /// A short, matching TrackingSource.Id; AuditLogItem.TrackingSourceId is an int, and the
        /// short from RepoAuditing widens into it without a cast.
        /// </summary>
        [DataMember] public short TrackingSourceId { get; set; }
        [DataMember] public int TrackingCategoryId { get; set; }
        [DataMember] public TrackingSource TrackingSource { get; set; }
        /// <summary>
        /// Navigation to the category whose key is held in TrackingCategoryId; the two are separate
        /// members, and this class does nothing to keep them in step.
        /// </summary>
        [DataMember] public TrackingCategory TrackingCategory { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class TrackingCategory
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public bool IsCustom { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class TrackingSource
    {
        [DataMember] public short Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class AuditModuleAction
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class AuditLogItem
    {
        /// <summary>
        /// Starts empty, and the setter below ignores null, so the collection is never null after
        /// construction.
        /// </summary>
        private Collection<AuditLogItemProperty> auditLogItemProperties = new Collection<AuditLogItemProperty>();

        [DataMember] public int Id { get; set; }
        [DataMember] public int TrackingSourceId { get; set; }
        [DataMember] public int AuditModuleActionId { get; set; }
        [DataMember] public DateTime LogDatetimeUtc { get; set; }
        [DataMember] public DateTime LogDatetimeLocal { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string EntityName { get; set; }
        [DataMember] public string EntityInstanceId { get; set; }
        [DataMember] public string EntityInstanceName { get; set; }
        /// <summary>
        /// Null when the item belongs to no group; RepoAuditing stores null for both a missing and
        /// an empty Guid.
        /// </summary>
        [DataMember] public Guid? GroupId { get; set; }
        [DataMember] public TrackingSource TrackingSource { get; set; }
        [DataMember] public AuditModuleAction AuditModuleAction { get; set; }

        [DataMember]
        public Collection<AuditLogItemProperty> AuditLogItemProperties
        {
            get { return this.auditLogItemProperties; }
            set { if (value != null) this.auditLogItemProperties = value; }
        }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class AuditLogItemProperty
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Value { get; set; }
        [DataMember] public bool IsEncyrpted { get; set; }
        /// <summary>
        /// Back reference to the owning item; RepoAuditing sets it through SetLink on the context
        /// rather than by direct assignment.
        /// </summary>
        [DataMember] public AuditLogItem AuditLogItem { get; set; }
    }
}
