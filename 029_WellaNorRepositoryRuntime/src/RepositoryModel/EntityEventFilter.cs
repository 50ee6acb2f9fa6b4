/*
 * Maps one filter row attached to an EntityEventDefinition, holding a key and three required
 * strings: Expression, PropertyName and Value. CreateEntityEventFilter sets all four because none
 * of these scalar columns may be null, and each string setter throws on null before storing. The
 * parent definition is reached through EntityEventDefinition or through the
 * EntityEventDefinitionReference property, both backed by the association that
 * EntityEventDefinition.EntityEventFilters exposes from the other side.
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
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="EntityEventFilter")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public class EntityEventFilter : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new EntityEventFilter object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="expression">Initial value of the Expression property.</param>
        /// <param name="propertyName">Initial value of the PropertyName property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        public static EntityEventFilter CreateEntityEventFilter(global::System.Int32 id, global::System.String expression, global::System.String propertyName, global::System.String value)
        {
            // Every string argument must be non-null: passing null as propertyName throws from the
            // PropertyName setter after Id and Expression have already been set on the discarded
            // instance.
            EntityEventFilter entityEventFilter = new EntityEventFilter();
            entityEventFilter.Id = id;
            entityEventFilter.Expression = expression;
            entityEventFilter.PropertyName = propertyName;
            entityEventFilter.Value = value;
            return entityEventFilter;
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
                // Same key guard as the other entities: an equal value is neither written nor
                // reported.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        private string _Expression;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string Expression
        {
            get
            {
                return _Expression;
            }
            set
            {
                this.ReportPropertyChanging("Expression");
                // Passing false makes null illegal; SetValidValue checks only for null, so the
                // expression text itself is not examined.
                this._Expression = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Expression");
            }
        }

        private string _PropertyName;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string PropertyName
        {
            get
            {
                return _PropertyName;
            }
            set
            {
                this.ReportPropertyChanging("PropertyName");
                // Stored as an ordinary string; nothing here checks that it names a real property.
                this._PropertyName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("PropertyName");
            }
        }

        private string _Value;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string Value
        {
            get
            {
                return _Value;
            }
            // Inside this setter, value is the implicit setter parameter, not the Value property,
            // so the field write below stores the incoming string.
            set
            {
                this.ReportPropertyChanging("Value");
                // Same non-null rule as the other strings: assigning null throws and the stored
                // value is kept.
                this._Value = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Value");
            }
        }

        #endregion

        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventDefinition")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition EntityEventDefinition
        {
            get
            {
                // Reads the owning definition from the reference end, which is null until the
                // filter is linked or its definition is loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventDefinition").Value;
            }
            // Assigning a definition links this filter, and the definition's EntityEventFilters
            // collection shows the link; null detaches the filter from its definition.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventDefinition").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition> EntityEventDefinitionReference
        {
            get
            {
                // Returns the EntityReference so callers can read the parent's key or call Load
                // without touching the parent object.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventDefinition");
            }
            set
            {
                // A null reference is ignored; a non-null one is initialized in place, as during
                // deserialization.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventFilters_EntityEventDefinitions_EntityEventDefinitionId", "EntityEventDefinition", value);
                }
            }
        }

        #endregion

    }
}
