/*
 * Defines an Entity Framework ObjectContext over the tracking store and the AuditLogItem entity
 * that it maps. The context exposes seven entity sets as ObjectSet properties, each created on
 * first read and reused for the life of that context instance. It also has one AddTo method per
 * set, which adds an object by entity set name. AuditLogItem keeps its scalar values in private
 * fields and wraps each write in ReportPropertyChanging and ReportPropertyChanged, so an attached
 * context's change tracker records it. Its navigation properties have no fields of their own and
 * read and write through the RelationshipManager. The host factory above uses this context type
 * directly, with readOnly false, when a model names it.
 */
using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WellaNor.Repository.Runtime.TrackingModel
{
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public partial class TrackingModelEntities : ObjectContext
    {
        #region Constructors
        
        /// <summary>
        /// Initializes a new TrackingModelEntities object using the connection string found in the 'TrackingModelEntities' section of the application configuration file.
        /// </summary>
        public TrackingModelEntities() : base("name=TrackingModelEntities", "TrackingModelEntities")
        {
            // Lazy loading is turned off, so navigation properties such as
            // AuditLogItem.TrackingSource stay null or empty unless the related entities are
            // already in the context or are loaded explicitly. The connection string comes from
            // the configuration entry named by the first base argument.
            ContextOptions.LazyLoadingEnabled = false;
        }
    
        /// <summary>
        /// Initialize a new TrackingModelEntities object.
        /// </summary>
        public TrackingModelEntities(string connectionString) : base(connectionString, "TrackingModelEntities")
        {
            // The connection string is used as given. The second base argument names the default
            // entity container, against which the unqualified set names in this class are
            // resolved.
            ContextOptions.LazyLoadingEnabled = false;
        }
    
        /// <summary>
        /// Initialize a new TrackingModelEntities object.
        /// </summary>
        public TrackingModelEntities(EntityConnection connection) : base(connection, "TrackingModelEntities")
        {
            // The caller supplies the EntityConnection. The same lazy-loading setting is applied,
            // so all three constructors behave alike when code walks relationships.
            ContextOptions.LazyLoadingEnabled = false;
        }

        #endregion
        #region ObjectSet Properties
        /// <summary>
        /// Backing field for AuditModuleActions. It stays null until the property is first read on
        /// this context instance.
        /// </summary>
        private ObjectSet<AuditModuleAction> _AuditModuleActions;
    
        /// <summary>
        /// On the first read the property calls CreateObjectSet with the entity set name and caches
        /// the result. Later reads return the same ObjectSet. The six set properties below follow
        /// the same pattern.
        /// </summary>
        public ObjectSet<AuditModuleAction> AuditModuleActions
        {
            get
            {
                // The string must match an entity set in the default container. Otherwise
                // CreateObjectSet fails on this first read, not when the context is built.
                if ((_AuditModuleActions == null))
                {
                    _AuditModuleActions = base.CreateObjectSet<AuditModuleAction>("AuditModuleActions");
                }
                return _AuditModuleActions;
            }
        }
    
        /// <summary>
        /// Backing field for AuditModules, filled on first access.
        /// </summary>
        private ObjectSet<AuditModule> _AuditModules;
    
        /// <summary>
        /// Queries built from this set run only when they are enumerated. Reading the property
        /// creates no database traffic.
        /// </summary>
        public ObjectSet<AuditModule> AuditModules
        {
            get
            {
                if ((_AuditModules == null))
                {
                    // The set name passed here must stay in step with the name used in
                    // AddToAuditModules below. Both resolve to the same entity set.
                    _AuditModules = base.CreateObjectSet<AuditModule>("AuditModules");
                }
                return _AuditModules;
            }
        }
    
        /// <summary>
        /// Backing field for TrackingSources, filled on first access.
        /// </summary>
        private ObjectSet<TrackingSource> _TrackingSources;
    
        /// <summary>
        /// This is the set that AuditLogItem.TrackingSource points into through the TrackingSource
        /// association.
        /// </summary>
        public ObjectSet<TrackingSource> TrackingSources
        {
            get
            {
                if ((_TrackingSources == null))
                {
                    // Created once and then reused. A new context instance starts again with a
                    // null field.
                    _TrackingSources = base.CreateObjectSet<TrackingSource>("TrackingSources");
                }
                return _TrackingSources;
            }
        }
    
        /// <summary>
        /// Backing field for AuditLogItems, filled on first access.
        /// </summary>
        private ObjectSet<AuditLogItem> _AuditLogItems;
    
        /// <summary>
        /// Entities read through this set are AuditLogItem objects, whose setters report changes to
        /// this context once they are attached.
        /// </summary>
        public ObjectSet<AuditLogItem> AuditLogItems
        {
            get
            {
                if ((_AuditLogItems == null))
                {
                    // The name AuditLogItems must match the AddObject call in AddToAuditLogItems.
                    _AuditLogItems = base.CreateObjectSet<AuditLogItem>("AuditLogItems");
                }
                return _AuditLogItems;
            }
        }
    
        /// <summary>
        /// Backing field for AuditLogItemProperties, filled on first access.
        /// </summary>
        private ObjectSet<AuditLogItemProperty> _AuditLogItemProperties;
    
        /// <summary>
        /// The same entities are reachable per log item through AuditLogItem.AuditLogItemProperties
        /// once they are loaded.
        /// </summary>
        public ObjectSet<AuditLogItemProperty> AuditLogItemProperties
        {
            get
            {
                if ((_AuditLogItemProperties == null))
                {
                    // Created once per context, like the other sets.
                    _AuditLogItemProperties = base.CreateObjectSet<AuditLogItemProperty>("AuditLogItemProperties");
                }
                return _AuditLogItemProperties;
            }
        }
    
        /// <summary>
        /// Backing field for TrackingLogItems, filled on first access.
        /// </summary>
        private ObjectSet<TrackingLogItem> _TrackingLogItems;
    
        public ObjectSet<TrackingLogItem> TrackingLogItems
        {
            get
            {
                if ((_TrackingLogItems == null))
                {
                    // The set name must match the one used in AddToTrackingLogItems.
                    _TrackingLogItems = base.CreateObjectSet<TrackingLogItem>("TrackingLogItems");
                }
                return _TrackingLogItems;
            }
        }
    
        /// <summary>
        /// Backing field for TrackingCategories, filled on first access.
        /// </summary>
        private ObjectSet<TrackingCategory> _TrackingCategories;
    
        public ObjectSet<TrackingCategory> TrackingCategories
        {
            get
            {
                if ((_TrackingCategories == null))
                {
                    // This is the last of the seven sets. Each one is built independently, so
                    // reading one does not create the others.
                    _TrackingCategories = base.CreateObjectSet<TrackingCategory>("TrackingCategories");
                }
                return _TrackingCategories;
            }
        }

        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the AuditModuleActions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAuditModuleActions(AuditModuleAction auditModuleAction)
        {
            // AddObject puts the entity in the Added state under the named set. Nothing reaches
            // the store until SaveChanges runs on this context.
            base.AddObject("AuditModuleActions", auditModuleAction);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the AuditModules EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAuditModules(AuditModule auditModule)
        {
            // This has the same effect as calling Add on the AuditModules ObjectSet. The set name
            // is passed as a string rather than taken from the property.
            base.AddObject("AuditModules", auditModule);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TrackingSources EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTrackingSources(TrackingSource trackingSource)
        {
            // The entity is tracked as Added under TrackingSources until SaveChanges.
            base.AddObject("TrackingSources", trackingSource);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the AuditLogItems EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAuditLogItems(AuditLogItem auditLogItem)
        {
            // A new AuditLogItem added here must already have a non-null UserName. The property
            // setter enforces this before the object can reach this call.
            base.AddObject("AuditLogItems", auditLogItem);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the AuditLogItemProperties EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAuditLogItemProperties(AuditLogItemProperty auditLogItemProperty)
        {
            // The entity is tracked as Added under AuditLogItemProperties.
            base.AddObject("AuditLogItemProperties", auditLogItemProperty);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TrackingLogItems EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTrackingLogItems(TrackingLogItem trackingLogItem)
        {
            // The entity is tracked as Added under TrackingLogItems.
            base.AddObject("TrackingLogItems", trackingLogItem);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the TrackingCategories EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTrackingCategories(TrackingCategory trackingCategory)
        {
            // The entity is tracked as Added under TrackingCategories until SaveChanges.
            base.AddObject("TrackingCategories", trackingCategory);
        }

        #endregion
    }
    

    #endregion
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable()]
    [DataContract(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.TrackingModel")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.TrackingModel", Name="AuditLogItem")]
    public partial class AuditLogItem : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new AuditLogItem object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="trackingSourceId">Initial value of the TrackingSourceId property.</param>
        /// <param name="auditModuleActionId">Initial value of the AuditModuleActionId property.</param>
        /// <param name="logDatetimeUtc">Initial value of the LogDatetimeUtc property.</param>
        /// <param name="logDatetimeLocal">Initial value of the LogDatetimeLocal property.</param>
        /// <param name="userName">Initial value of the UserName property.</param>
        /// <param name="isArchived">Initial value of the IsArchived property.</param>
        public static AuditLogItem CreateAuditLogItem(int id, int trackingSourceId, int auditModuleActionId, global::System.DateTime logDatetimeUtc, global::System.DateTime logDatetimeLocal, string userName, bool isArchived)
        {
            // The factory sets only the properties marked non-nullable. Message, EntityName,
            // EntityInstanceId, EntityInstanceName, GroupId and LogDatetimeServer keep their
            // default of null.
            AuditLogItem auditLogItem = new AuditLogItem();
            // Each assignment goes through the property setter, so change notifications fire even
            // though the new object is not yet attached.
            auditLogItem.Id = id;
            auditLogItem.TrackingSourceId = trackingSourceId;
            auditLogItem.AuditModuleActionId = auditModuleActionId;
            auditLogItem.LogDatetimeUtc = logDatetimeUtc;
            auditLogItem.LogDatetimeLocal = logDatetimeLocal;
            // A null userName throws here, because the UserName setter passes false as isNullable
            // to SetValidValue.
            auditLogItem.UserName = userName;
            auditLogItem.IsArchived = isArchived;
            // The object is returned detached. It has to be added to a context, for example
            // through AddToAuditLogItems, before SaveChanges can insert it.
            return auditLogItem;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// Id is the entity key. Its setter is the only one that skips notification when the value
        /// is unchanged. The other setters report a change on every assignment, even with an equal
        /// value.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    // For an entity that is tracked in a state other than Added, reporting a
                    // change to a key property makes the context raise an exception, so Id is
                    // meant to be set before attaching.
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// These backing fields belong to properties declared further down. Their grouping here
        /// does not affect mapping, which comes from the property attributes.
        /// </summary>
        private int _Id;
        private global::System.DateTime _LogDatetimeUtc;
        private global::System.DateTime _LogDatetimeLocal;
        private string _Message;
        private string _EntityInstanceId;
        private string _EntityInstanceName;
        /// <summary>
        /// This field may hold null, matching IsNullable=true on the GroupId property.
        /// </summary>
        private global::System.Nullable<global::System.Guid> _GroupId;
    
        /// <summary>
        /// TrackingSourceId is required. Because its setter has no equality check, assigning the
        /// current value still reports the property as changed.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int TrackingSourceId
        {
            get
            {
                return _TrackingSourceId;
            }
            set
            {
                ReportPropertyChanging("TrackingSourceId");
                _TrackingSourceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TrackingSourceId");
            }
        }
        private int _TrackingSourceId;
    
        /// <summary>
        /// AuditModuleActionId follows the same rules as TrackingSourceId: it is required and
        /// reports every assignment.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public int AuditModuleActionId
        {
            get
            {
                return _AuditModuleActionId;
            }
            set
            {
                ReportPropertyChanging("AuditModuleActionId");
                _AuditModuleActionId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AuditModuleActionId");
            }
        }
        private int _AuditModuleActionId;
    
        /// <summary>
        /// The setter neither converts nor checks DateTime.Kind. The value is stored exactly as
        /// passed.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.DateTime LogDatetimeUtc
        {
            get
            {
                return _LogDatetimeUtc;
            }
            set
            {
                ReportPropertyChanging("LogDatetimeUtc");
                _LogDatetimeUtc = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LogDatetimeUtc");
            }
        }
    
        /// <summary>
        /// This value is also stored as passed. Nothing here derives it from LogDatetimeUtc or
        /// keeps the two in step.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.DateTime LogDatetimeLocal
        {
            get
            {
                return _LogDatetimeLocal;
            }
            set
            {
                ReportPropertyChanging("LogDatetimeLocal");
                _LogDatetimeLocal = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LogDatetimeLocal");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                ReportPropertyChanging("UserName");
                // Passing false as isNullable makes SetValidValue throw on null, which matches
                // IsNullable=false on the attribute.
                _UserName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("UserName");
            }
        }
        private string _UserName;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                ReportPropertyChanging("Message");
                // Passing true as isNullable lets null through, which matches IsNullable=true.
                _Message = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Message");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string EntityName
        {
            get
            {
                return _EntityName;
            }
            set
            {
                ReportPropertyChanging("EntityName");
                // EntityName accepts null. Its backing field is declared just below the property
                // rather than with the other fields.
                _EntityName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("EntityName");
            }
        }
        private string _EntityName;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string EntityInstanceId
        {
            get
            {
                return _EntityInstanceId;
            }
            set
            {
                ReportPropertyChanging("EntityInstanceId");
                // The instance id is kept as a string, so keys of any type can be recorded as
                // text. Null is allowed.
                _EntityInstanceId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("EntityInstanceId");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string EntityInstanceName
        {
            get
            {
                return _EntityInstanceName;
            }
            set
            {
                ReportPropertyChanging("EntityInstanceName");
                // Null is allowed, matching IsNullable=true.
                _EntityInstanceName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("EntityInstanceName");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Nullable<global::System.Guid> GroupId
        {
            get
            {
                return _GroupId;
            }
            set
            {
                ReportPropertyChanging("GroupId");
                // Nullable Guid: SetValidValue passes null through unchanged.
                _GroupId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GroupId");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool IsArchived
        {
            get
            {
                return _IsArchived;
            }
            set
            {
                ReportPropertyChanging("IsArchived");
                // IsArchived is required. Assigning the current value still reports it as changed.
                _IsArchived = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsArchived");
            }
        }
        private bool _IsArchived;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Nullable<global::System.DateTime> LogDatetimeServer
        {
            get
            {
                return _LogDatetimeServer;
            }
            set
            {
                ReportPropertyChanging("LogDatetimeServer");
                // LogDatetimeServer is optional and the factory method does not set it, so it
                // stays null unless assigned.
                _LogDatetimeServer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LogDatetimeServer");
            }
        }
        private global::System.Nullable<global::System.DateTime> _LogDatetimeServer;

        #endregion
    
    
        #region Navigation Properties
    
        /// <summary>
        /// No field backs this property. Reads and writes go through the RelationshipManager
        /// reference for the named association. Setting an entity relates the two objects, and
        /// setting null removes the relationship.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.TrackingModel", "FK_AuditLogItem_AuditModuleAction_AuditModuleActionId", "AuditModuleAction")]
        public AuditModuleAction AuditModuleAction
        {
            get
            {
                // Because lazy loading is off, this returns null until the related action is in
                // the context or loaded through AuditModuleActionReference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AuditModuleAction>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_AuditModuleAction_AuditModuleActionId", "AuditModuleAction").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AuditModuleAction>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_AuditModuleAction_AuditModuleActionId", "AuditModuleAction").Value = value;
            }
        }
        /// <summary>
        /// Exposes the EntityReference itself, so callers can call Load or check IsLoaded on it.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<AuditModuleAction> AuditModuleActionReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AuditModuleAction>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_AuditModuleAction_AuditModuleActionId", "AuditModuleAction");
            }
            set
            {
                // A null value is ignored, so this setter cannot clear or replace the reference
                // with nothing.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AuditModuleAction>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_AuditModuleAction_AuditModuleActionId", "AuditModuleAction", value);
                }
            }
        }
    
        /// <summary>
        /// This navigation works like AuditModuleAction above but uses the TrackingSource
        /// association.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.TrackingModel", "FK_AuditLogItem_TrackingSource_TrackingSourceId", "TrackingSource")]
        public TrackingSource TrackingSource
        {
            get
            {
                // This returns null until the related TrackingSource is tracked by the context or
                // loaded explicitly.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TrackingSource>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_TrackingSource_TrackingSourceId", "TrackingSource").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TrackingSource>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_TrackingSource_TrackingSourceId", "TrackingSource").Value = value;
            }
        }
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<TrackingSource> TrackingSourceReference
        {
            get
            {
                // The full association name is qualified with the model namespace. The role name
                // after it selects the TrackingSource end.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TrackingSource>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_TrackingSource_TrackingSourceId", "TrackingSource");
            }
            set
            {
                // A null value is ignored here too.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TrackingSource>("WellaNor.Repository.TrackingModel.FK_AuditLogItem_TrackingSource_TrackingSourceId", "TrackingSource", value);
                }
            }
        }
    
        /// <summary>
        /// This is the many side of the association to AuditLogItemProperty. The
        /// RelationshipManager supplies the collection object, so callers add and remove items on
        /// it rather than assigning a new one.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.TrackingModel", "FK_AuditLogItemProperties_AuditLogItems_AuditLogItemId", "AuditLogItemProperty")]
        public EntityCollection<AuditLogItemProperty> AuditLogItemProperties
        {
            get
            {
                // With lazy loading off, the collection holds only items that are already tracked
                // by the context or were loaded through it.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<AuditLogItemProperty>("WellaNor.Repository.TrackingModel.FK_AuditLogItemProperties_AuditLogItems_AuditLogItemId", "AuditLogItemProperty");
            }
            set
            {
                // A null value leaves the existing collection untouched.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<AuditLogItemProperty>("WellaNor.Repository.TrackingModel.FK_AuditLogItemProperties_AuditLogItems_AuditLogItemId", "AuditLogItemProperty", value);
                }
            }
        }

        #endregion

    }

    #endregion

}
