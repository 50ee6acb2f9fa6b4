using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WellaNor.Repository.Runtime;

#pragma warning disable 1591

namespace WellaNor.Repository.Runtime.RepositoryModel
{
    #region EntityPermission
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="EntityPermission")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class EntityPermission : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new EntityPermission object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="permissionType">Initial value of the PermissionType property.</param>
        /// <param name="taskName">Initial value of the TaskName property.</param>
        public static EntityPermission CreateEntityPermission(global::System.Int32 id, global::System.String permissionType, global::System.String taskName)
        {
            EntityPermission entityPermission = new EntityPermission();
            entityPermission.Id = id;
            entityPermission.PermissionType = permissionType;
            entityPermission.TaskName = taskName;
            return entityPermission;
        }
        #endregion
        #region Primitive Properties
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
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String PermissionType
        {
            get
            {
                return _PermissionType;
            }
            set
            {
                ReportPropertyChanging("PermissionType");
                _PermissionType = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PermissionType");
            }
        }
        private global::System.String _PermissionType;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String TaskName
        {
            get
            {
                return _TaskName;
            }
            set
            {
                ReportPropertyChanging("TaskName");
                _TaskName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TaskName");
            }
        }
        private global::System.String _TaskName;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityPermissions_Entities_EntityId", "RepositoryEntity")]
        public WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity Entity
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityPermissions_Entities_EntityId", "RepositoryEntity").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityPermissions_Entities_EntityId", "RepositoryEntity").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity> EntityReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityPermissions_Entities_EntityId", "RepositoryEntity");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_EntityPermissions_Entities_EntityId", "RepositoryEntity", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermissionFilter")]
        public EntityCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityPermissionFilter> EntityPermissionFilters
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityPermissionFilter>("WellaNor.Repository.RepositoryModel.FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermissionFilter");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityPermissionFilter>("WellaNor.Repository.RepositoryModel.FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermissionFilter", value);
                }
            }
        }
        #endregion
    }
    #endregion
    #region EntityPermissionFilter
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="EntityPermissionFilter")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class EntityPermissionFilter : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new EntityPermissionFilter object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="expression">Initial value of the Expression property.</param>
        /// <param name="propertyName">Initial value of the PropertyName property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        public static EntityPermissionFilter CreateEntityPermissionFilter(global::System.Int32 id, global::System.String expression, global::System.String propertyName, global::System.String value)
        {
            EntityPermissionFilter entityPermissionFilter = new EntityPermissionFilter();
            entityPermissionFilter.Id = id;
            entityPermissionFilter.Expression = expression;
            entityPermissionFilter.PropertyName = propertyName;
            entityPermissionFilter.Value = value;
            return entityPermissionFilter;
        }
        #endregion
        #region Primitive Properties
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
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Expression
        {
            get
            {
                return _Expression;
            }
            set
            {
                ReportPropertyChanging("Expression");
                _Expression = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Expression");
            }
        }
        private global::System.String _Expression;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String PropertyName
        {
            get
            {
                return _PropertyName;
            }
            set
            {
                ReportPropertyChanging("PropertyName");
                _PropertyName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PropertyName");
            }
        }
        private global::System.String _PropertyName;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Value
        {
            get
            {
                return _Value;
            }
            set
            {
                ReportPropertyChanging("Value");
                _Value = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Value");
            }
        }
        private global::System.String _Value;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermission")]
        public WellaNor.Repository.Runtime.RepositoryModel.EntityPermission EntityPermission
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission>("WellaNor.Repository.RepositoryModel.FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermission").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission>("WellaNor.Repository.RepositoryModel.FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermission").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission> EntityPermissionReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission>("WellaNor.Repository.RepositoryModel.FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermission");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission>("WellaNor.Repository.RepositoryModel.FK_EntityPermissionFilters_EntityPermission__EntityPermissionsID", "EntityPermission", value);
                }
            }
        }
        #endregion
    }
    #endregion
    #region Model
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="Model")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class Model : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Model object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="authorizationStore">Initial value of the AuthorizationStore property.</param>
        public static Model CreateModel(global::System.Int32 id, global::System.String name, global::System.String authorizationStore)
        {
            Model model = new Model();
            model.Id = id;
            model.Name = name;
            model.AuthorizationStore = authorizationStore;
            return model;
        }
        #endregion
        #region Primitive Properties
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
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.String ConnectionString
        {
            get
            {
                return _ConnectionString;
            }
            set
            {
                ReportPropertyChanging("ConnectionString");
                _ConnectionString = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ConnectionString");
            }
        }
        private global::System.String _ConnectionString;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String AuthorizationStore
        {
            get
            {
                return _AuthorizationStore;
            }
            set
            {
                ReportPropertyChanging("AuthorizationStore");
                _AuthorizationStore = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AuthorizationStore");
            }
        }
        private global::System.String _AuthorizationStore;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_Entities_Models_ModelId", "Entity")]
        public EntityCollection<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity> Entities
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_Entities_Models_ModelId", "Entity");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.RepositoryEntity>("WellaNor.Repository.RepositoryModel.FK_Entities_Models_ModelId", "Entity", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_Models_ClrTypes_ClrTypeId", "ClrType")]
        public WellaNor.Repository.Runtime.RepositoryModel.ClrType ClrType
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.ClrType>("WellaNor.Repository.RepositoryModel.FK_Models_ClrTypes_ClrTypeId", "ClrType").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.ClrType>("WellaNor.Repository.RepositoryModel.FK_Models_ClrTypes_ClrTypeId", "ClrType").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<WellaNor.Repository.Runtime.RepositoryModel.ClrType> ClrTypeReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.ClrType>("WellaNor.Repository.RepositoryModel.FK_Models_ClrTypes_ClrTypeId", "ClrType");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.ClrType>("WellaNor.Repository.RepositoryModel.FK_Models_ClrTypes_ClrTypeId", "ClrType", value);
                }
            }
        }
        #endregion
    }
    #endregion
    #region OrchestratorTask
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="OrchestratorTask")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class OrchestratorTask : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new OrchestratorTask object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="revision">Initial value of the Revision property.</param>
        /// <param name="createdDatetime">Initial value of the CreatedDatetime property.</param>
        /// <param name="xamlDefinition">Initial value of the XamlDefinition property.</param>
        /// <param name="executionIntervalSeconds">Initial value of the ExecutionIntervalSeconds property.</param>
        public static OrchestratorTask CreateOrchestratorTask(global::System.Int32 id, global::System.String name, global::System.Int32 revision, global::System.DateTime createdDatetime, global::System.String xamlDefinition, global::System.Int32 executionIntervalSeconds)
        {
            OrchestratorTask orchestratorTask = new OrchestratorTask();
            orchestratorTask.Id = id;
            orchestratorTask.Name = name;
            orchestratorTask.Revision = revision;
            orchestratorTask.CreatedDatetime = createdDatetime;
            orchestratorTask.XamlDefinition = xamlDefinition;
            orchestratorTask.ExecutionIntervalSeconds = executionIntervalSeconds;
            return orchestratorTask;
        }
        #endregion
        #region Primitive Properties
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
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.String Description
        {
            get
            {
                return _Description;
            }
            set
            {
                ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Description");
            }
        }
        private global::System.String _Description;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Int32 Revision
        {
            get
            {
                return _Revision;
            }
            set
            {
                ReportPropertyChanging("Revision");
                _Revision = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Revision");
            }
        }
        private global::System.Int32 _Revision;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.DateTime CreatedDatetime
        {
            get
            {
                return _CreatedDatetime;
            }
            set
            {
                ReportPropertyChanging("CreatedDatetime");
                _CreatedDatetime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CreatedDatetime");
            }
        }
        private global::System.DateTime _CreatedDatetime;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String XamlDefinition
        {
            get
            {
                return _XamlDefinition;
            }
            set
            {
                ReportPropertyChanging("XamlDefinition");
                _XamlDefinition = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("XamlDefinition");
            }
        }
        private global::System.String _XamlDefinition;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Int32 ExecutionIntervalSeconds
        {
            get
            {
                return _ExecutionIntervalSeconds;
            }
            set
            {
                ReportPropertyChanging("ExecutionIntervalSeconds");
                _ExecutionIntervalSeconds = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ExecutionIntervalSeconds");
            }
        }
        private global::System.Int32 _ExecutionIntervalSeconds;
        #endregion
    }
    #endregion
    #region RepositoryAssembly
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="RepositoryAssembly")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class RepositoryAssembly : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new RepositoryAssembly object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="fullyQualifiedName">Initial value of the FullyQualifiedName property.</param>
        public static RepositoryAssembly CreateRepositoryAssembly(global::System.Int32 id, global::System.String fullyQualifiedName)
        {
            RepositoryAssembly repositoryAssembly = new RepositoryAssembly();
            repositoryAssembly.Id = id;
            repositoryAssembly.FullyQualifiedName = fullyQualifiedName;
            return repositoryAssembly;
        }
        #endregion
        #region Primitive Properties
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
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String FullyQualifiedName
        {
            get
            {
                return _FullyQualifiedName;
            }
            set
            {
                ReportPropertyChanging("FullyQualifiedName");
                _FullyQualifiedName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("FullyQualifiedName");
            }
        }
        private global::System.String _FullyQualifiedName;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.String FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                ReportPropertyChanging("FileName");
                _FileName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("FileName");
            }
        }
        private global::System.String _FileName;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Byte[] Content
        {
            get
            {
                return StructuralObject.GetValidValue(_Content);
            }
            set
            {
                ReportPropertyChanging("Content");
                _Content = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Content");
            }
        }
        private global::System.Byte[] _Content;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_ClrTypes_Assemblies_AssemblyId", "ClrType")]
        public EntityCollection<WellaNor.Repository.Runtime.RepositoryModel.ClrType> ClrTypes
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.ClrType>("WellaNor.Repository.RepositoryModel.FK_ClrTypes_Assemblies_AssemblyId", "ClrType");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.ClrType>("WellaNor.Repository.RepositoryModel.FK_ClrTypes_Assemblies_AssemblyId", "ClrType", value);
                }
            }
        }
        #endregion
    }
    #endregion
    #region RepositoryEntity
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="RepositoryEntity")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class RepositoryEntity : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new RepositoryEntity object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="entitySetName">Initial value of the EntitySetName property.</param>
        /// <param name="namespace">Initial value of the Namespace property.</param>
        public static RepositoryEntity CreateRepositoryEntity(global::System.Int32 id, global::System.String name, global::System.String entitySetName, global::System.String @namespace)
        {
            RepositoryEntity repositoryEntity = new RepositoryEntity();
            repositoryEntity.Id = id;
            repositoryEntity.Name = name;
            repositoryEntity.EntitySetName = entitySetName;
            repositoryEntity.Namespace = @namespace;
            return repositoryEntity;
        }
        #endregion
        #region Primitive Properties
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
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String EntitySetName
        {
            get
            {
                return _EntitySetName;
            }
            set
            {
                ReportPropertyChanging("EntitySetName");
                _EntitySetName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("EntitySetName");
            }
        }
        private global::System.String _EntitySetName;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Namespace
        {
            get
            {
                return _Namespace;
            }
            set
            {
                ReportPropertyChanging("Namespace");
                _Namespace = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Namespace");
            }
        }
        private global::System.String _Namespace;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_Entities_Models_ModelId", "Model")]
        public WellaNor.Repository.Runtime.RepositoryModel.Model Model
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.Model>("WellaNor.Repository.RepositoryModel.FK_Entities_Models_ModelId", "Model").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.Model>("WellaNor.Repository.RepositoryModel.FK_Entities_Models_ModelId", "Model").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<WellaNor.Repository.Runtime.RepositoryModel.Model> ModelReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.Model>("WellaNor.Repository.RepositoryModel.FK_Entities_Models_ModelId", "Model");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WellaNor.Repository.Runtime.RepositoryModel.Model>("WellaNor.Repository.RepositoryModel.FK_Entities_Models_ModelId", "Model", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityEventDefinitions_Entities_EntityID", "EntityEventDefinition")]
        public EntityCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition> EntityEventDefinitions
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_Entities_EntityID", "EntityEventDefinition");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_Entities_EntityID", "EntityEventDefinition", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityPermissions_Entities_EntityId", "EntityPermission")]
        public EntityCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission> EntityPermissions
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission>("WellaNor.Repository.RepositoryModel.FK_EntityPermissions_Entities_EntityId", "EntityPermission");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WellaNor.Repository.Runtime.RepositoryModel.EntityPermission>("WellaNor.Repository.RepositoryModel.FK_EntityPermissions_Entities_EntityId", "EntityPermission", value);
                }
            }
        }
        #endregion
    }
    #endregion
}
#pragma warning restore 1591
