/*
 * Maps an event definition row: a key, four required flags (Audit, Create, Update, Delete), an
 * optional event broker topic and tenant expression, and links to one repository entity, one
 * workflow definition and many EntityEventFilter rows. The factory fills the key and the four
 * flags, which are every non-nullable scalar, while the topic and tenant expression start null.
 * Scalar writes use the same changing and changed reporting as the other entities in this model,
 * so the object context tracks them. Each navigation property finds its end in the
 * RelationshipManager by a fixed association name, and the filter collection is the other end of
 * EntityEventFilter.EntityEventDefinition.
 */
namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Serialization;
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="EntityEventDefinition")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public class EntityEventDefinition : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new EntityEventDefinition object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="audit">Initial value of the Audit property.</param>
        /// <param name="create">Initial value of the Create property.</param>
        /// <param name="update">Initial value of the Update property.</param>
        /// <param name="delete">Initial value of the Delete property.</param>
        public static EntityEventDefinition CreateEntityEventDefinition(global::System.Int32 id, global::System.Boolean audit, global::System.Boolean create, global::System.Boolean update, global::System.Boolean delete)
        {
            // Relationships are left empty, so Entity and WorkflowDefinition read null until
            // assigned. For example, CreateEntityEventDefinition(3, true, true, false, false)
            // yields Id 3, Audit and Create true, Update and Delete false, and a null topic,
            // tenant expression and links.
            EntityEventDefinition entityEventDefinition = new EntityEventDefinition();
            entityEventDefinition.Id = id;
            entityEventDefinition.Audit = audit;
            entityEventDefinition.Create = create;
            entityEventDefinition.Update = update;
            entityEventDefinition.Delete = delete;
            return entityEventDefinition;
        }
        #endregion
        #region Primitive Properties
        private global::System.Int32 _Id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // As in the other entities, an unchanged key is not reported, so repeated
                // assignments leave a tracked definition's key alone.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Backing field for an optional topic string; null is a valid stored state.
        /// </summary>
        private string _EventBrokerTopic;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string EventBrokerTopic
        {
            get
            {
                return _EventBrokerTopic;
            }
            set
            {
                this.ReportPropertyChanging("EventBrokerTopic");
                // Passing true accepts null, so a definition may carry no broker topic; no format
                // check is applied to the string here.
                this._EventBrokerTopic = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("EventBrokerTopic");
            }
        }

        private string _TenantExpression;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string TenantExpression
        {
            get
            {
                return _TenantExpression;
            }
            set
            {
                this.ReportPropertyChanging("TenantExpression");
                // The tenant expression is stored as plain text; nothing in this class parses or
                // evaluates it, and null is allowed.
                this._TenantExpression = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TenantExpression");
            }
        }

        /// <summary>
        /// Required flag field; a new instance holds false until the factory or a setter writes it.
        /// </summary>
        private global::System.Boolean _Audit;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Audit
        {
            get
            {
                return _Audit;
            }
            set
            {
                this.ReportPropertyChanging("Audit");
                // The four flags are non-nullable booleans: SetValidValue returns them as given,
                // and the setter reports a change even when the value is the same, so setting
                // Audit to true twice reports twice.
                this._Audit = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Audit");
            }
        }

        private global::System.Boolean _Create;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Create
        {
            get
            {
                return _Create;
            }
            set
            {
                this.ReportPropertyChanging("Create");
                this._Create = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Create");
            }
        }

        private global::System.Boolean _Update;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Update
        {
            get
            {
                return _Update;
            }
            set
            {
                this.ReportPropertyChanging("Update");
                // Update and Delete follow the Create pattern, each reported under its own
                // property name string, which must match the property for the change tracker to
                // accept it.
                this._Update = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Update");
            }
        }

        private global::System.Boolean _Delete;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Delete
        {
            get
            {
                return _Delete;
            }
            set
            {
                this.ReportPropertyChanging("Delete");
                this._Delete = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Delete");
            }
        }

        #endregion

        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityEventDefinitions_Entities_EntityID", "Entity")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public global::WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity Entity
        {
            get
            {
                // Reads the RepositoryEntity on the Entity end of
                // FK_EntityEventDefinitions_Entities_EntityID; the role name Entity differs from
                // the type name, and the global:: prefix names the type from the root namespace.
                // The result is null if no entity is linked or loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_Entities_EntityID", "Entity").Value;
            }
            // Setting Value links or replaces the entity; null removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_Entities_EntityID", "Entity").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity> EntityReference
        {
            get
            {
                // This property, named EntityReference, returns Entity Framework's EntityReference
                // for the same end, giving access to the related key and Load without loading the
                // entity.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_Entities_EntityID", "Entity");
            }
            set
            {
                // Null assignments are dropped; otherwise the reference is attached through
                // InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_Entities_EntityID", "Entity", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventFilter")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventFilter> EntityEventFilters
        {
            get
            {
                // Filters come from the association whose other end is
                // EntityEventFilter.EntityEventDefinition, so adding a filter here also sets that
                // filter's reference to this definition.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventFilter>("WellaNor.Repository.RepositoryModel.FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventFilter");
            }
            set
            {
                // Ignoring null keeps the current collection; a supplied one is initialized in
                // place, as when a definition is deserialized with its filters.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventFilter>("WellaNor.Repository.RepositoryModel.FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventFilter", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition WorkflowDefinition
        {
            get
            {
                // Reads the single WorkflowDefinition linked through
                // FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId, or null when
                // none is linked or loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition").Value;
            }
            // Assigning replaces the linked workflow definition; null clears it.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition> WorkflowDefinitionReference
        {
            get
            {
                // Exposes the reference end itself for key access or explicit loading.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition");
            }
            set
            {
                // Non-null only, like the other reference setters.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition", value);
                }
            }
        }

        #endregion

    }
}
