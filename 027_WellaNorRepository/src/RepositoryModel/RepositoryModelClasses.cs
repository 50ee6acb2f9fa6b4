// Client classes of the repository model (MetaModel) entities that the generated client file does not hold;
// their server side is WellaNor.Repository.Runtime.RepositoryModel.
namespace WellaNor.Repository.RepositoryModel
{
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// Every entity class here is a data contract with IsReference = true, so
    /// DataContractSerializer keeps object identity and can serialize the back references between
    /// them without looping. This one is keyed by DependencyName rather than a numeric id, so the
    /// data service client treats two objects with the same name as one entity.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("DependencyName")]
    public class CacheDependencyObject
    {
        [DataMember] public string DependencyName { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an object that never had it set carries DateTime.MinValue
        /// rather than null.
        /// </summary>
        [DataMember] public System.DateTime LastUpdateDate { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class RepositoryEntity
    {
        /// <summary>
        /// Both collections start empty, so a new RepositoryEntity can have events and permissions
        /// added without first assigning a collection.
        /// </summary>
        private Collection<EntityEventDefinition> entityEventDefinitions = new Collection<EntityEventDefinition>();
        private Collection<EntityPermission> entityPermissions = new Collection<EntityPermission>();

        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string EntitySetName { get; set; }
        [DataMember] public string Namespace { get; set; }
        /// <summary>
        /// Back reference to the owning Model, whose Entities collection holds this entity;
        /// reference preservation lets both sides be sent in one graph.
        /// </summary>
        [DataMember] public Model Model { get; set; }
        [DataMember]
        public Collection<EntityEventDefinition> EntityEventDefinitions
        {
            get { return this.entityEventDefinitions; }
            // Null is ignored and the old collection stays, so this property never turns null
            // after a set; to empty it, call Clear on the collection instead.
            set { if (value != null) this.entityEventDefinitions = value; }
        }
        [DataMember]
        public Collection<EntityPermission> EntityPermissions
        {
            get { return this.entityPermissions; }
            // Same rule as EntityEventDefinitions: assigning null leaves the current collection in
            // place.
            set { if (value != null) this.entityPermissions = value; }
        }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class EntityEventDefinition
    {
        /// <summary>
        /// Starts empty; the setter below keeps it from being replaced by null.
        /// </summary>
        private Collection<EntityEventFilter> entityEventFilters = new Collection<EntityEventFilter>();

        [DataMember] public int Id { get; set; }
        [DataMember] public string EventBrokerTopic { get; set; }
        [DataMember] public string TenantExpression { get; set; }
        /// <summary>
        /// Audit, Create, Update and Delete are independent flags, so any combination, including
        /// all false, can be stored.
        /// </summary>
        [DataMember] public bool Audit { get; set; }
        [DataMember] public bool Create { get; set; }
        [DataMember] public bool Update { get; set; }
        [DataMember] public bool Delete { get; set; }
        /// <summary>
        /// Back reference to the RepositoryEntity whose EntityEventDefinitions list holds this
        /// definition.
        /// </summary>
        [DataMember] public RepositoryEntity Entity { get; set; }
        [DataMember]
        public Collection<EntityEventFilter> EntityEventFilters
        {
            get { return this.entityEventFilters; }
            // Assigning null is ignored, so EntityEventFilters is never null once set.
            set { if (value != null) this.entityEventFilters = value; }
        }
        [DataMember] public WorkflowDefinition WorkflowDefinition { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class EntityEventFilter
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Expression { get; set; }
        [DataMember] public string PropertyName { get; set; }
        [DataMember] public string Value { get; set; }
        /// <summary>
        /// Back reference to the definition whose EntityEventFilters collection holds this filter.
        /// </summary>
        [DataMember] public EntityEventDefinition EntityEventDefinition { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class Model
    {
        /// <summary>
        /// Starts empty, and the setter below never stores null, so callers can enumerate Entities
        /// without a null check.
        /// </summary>
        private Collection<RepositoryEntity> entities = new Collection<RepositoryEntity>();

        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string ConnectionString { get; set; }
        [DataMember] public string AuthorizationStore { get; set; }
        [DataMember]
        public Collection<RepositoryEntity> Entities
        {
            get { return this.entities; }
            // Null is ignored here as in the other collection setters, keeping Entities non-null.
            set { if (value != null) this.entities = value; }
        }
        [DataMember] public ClrType ClrType { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class Skill
    {
        /// <summary>
        /// Three collections, each starting empty; their setters below all ignore null in the same
        /// way.
        /// </summary>
        private Collection<DEM> dEMs = new Collection<DEM>();
        private Collection<WorkflowInstance> workflowInstances = new Collection<WorkflowInstance>();
        private Collection<WorkflowDefinition> workflowDefinitions = new Collection<WorkflowDefinition>();

        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember]
        public Collection<DEM> DEMs
        {
            get { return this.dEMs; }
            // A null assignment keeps the previous DEMs collection.
            set { if (value != null) this.dEMs = value; }
        }
        [DataMember]
        public Collection<WorkflowInstance> WorkflowInstances
        {
            get { return this.workflowInstances; }
            // A null assignment keeps the previous WorkflowInstances collection.
            set { if (value != null) this.workflowInstances = value; }
        }
        [DataMember]
        public Collection<WorkflowDefinition> WorkflowDefinitions
        {
            get { return this.workflowDefinitions; }
            // A null assignment keeps the previous WorkflowDefinitions collection.
            set { if (value != null) this.workflowDefinitions = value; }
        }
        [DataMember] public SkillGroup SkillGroup { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class WorkflowInstanceArgument
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Value { get; set; }
        [DataMember] public WorkflowInstance WorkflowInstance { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class WorkflowScheduleArgument
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Value { get; set; }
        [DataMember] public WorkflowSchedule WorkflowSchedule { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class WorkflowDefinitionSkillExpression
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Expression { get; set; }
        /// <summary>
        /// Stored as a short, so ProcessOrder is limited to -32768 through 32767.
        /// </summary>
        [DataMember] public short ProcessOrder { get; set; }
        [DataMember] public WorkflowDefinition WorkflowDefinition { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class DEMActiveOrchestrator
    {
        [DataMember] public int Id { get; set; }
        /// <summary>
        /// Nullable, so null stands for a time that was never recorded, distinct from
        /// DateTime.MinValue.
        /// </summary>
        [DataMember] public System.DateTime? StartedProcessingTasksDatetime { get; set; }
        [DataMember] public DEM DEM { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class OrchestratorTask
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public int Revision { get; set; }
        [DataMember] public System.DateTime CreatedDatetime { get; set; }
        [DataMember] public string XamlDefinition { get; set; }
        [DataMember] public int ExecutionIntervalSeconds { get; set; }
    }

    /// <summary>
    /// Keyed by WorkflowHistoryInstanceId rather than an Id of its own, so the client context holds
    /// at most one row per history instance; two rows with the same instance id would be tracked as
    /// the same object.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("WorkflowHistoryInstanceId")]
    public class WorkflowHistoryLatestResultView
    {
        [DataMember] public int WorkflowHistoryInstanceId { get; set; }
        [DataMember] public bool? Scheduled { get; set; }
        [DataMember] public int WorkflowHistoryResultId { get; set; }
        [DataMember] public int? DEMId { get; set; }
        [DataMember] public string DEMName { get; set; }
        [DataMember] public System.DateTime? ClaimedDatetime { get; set; }
        [DataMember] public System.DateTime? CompletedDatetime { get; set; }
        /// <summary>
        /// Nullable short; a present value can be cast to WorkflowExecutionResultCodes, whose
        /// underlying type is also short.
        /// </summary>
        [DataMember] public short? ResultCode { get; set; }
        [DataMember] public string ResultText { get; set; }
        [DataMember] public int? TrackingLogItemId { get; set; }
        [DataMember] public bool? MultipleAttempts { get; set; }
        [DataMember] public WorkflowHistoryInstance WorkflowHistoryInstance { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class Timeout
    {
        /// <summary>
        /// The key is a long here, where the other entities in this file use int, so code that
        /// handles keys generically must not assume int.
        /// </summary>
        [DataMember] public long Id { get; set; }
        [DataMember] public System.DateTime DueTime { get; set; }
        [DataMember] public string OwnerId { get; set; }
    }
}
