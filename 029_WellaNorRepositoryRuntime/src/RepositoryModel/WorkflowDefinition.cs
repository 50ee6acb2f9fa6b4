namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [DataContract(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowDefinition")]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class WorkflowDefinition : EntityObject
    {
        private Int32 _Id;
        private String _Name;
        private String _Description;
        private String _XamlDefinition;
        private Boolean _IsRunOneOnly;
        private Boolean _IsProtected;
        private Int32 _Revision;
        private DateTime _CreatedDatetime;

        public static WorkflowDefinition CreateWorkflowDefinition(Int32 id, String name, String description, Boolean isRunOneOnly, Boolean isProtected, Int32 revision, DateTime createdDatetime)
        {
            WorkflowDefinition workflowDefinition = new WorkflowDefinition();
            workflowDefinition.Id = id;
            workflowDefinition.Name = name;
            workflowDefinition.Description = description;
            workflowDefinition.IsRunOneOnly = isRunOneOnly;
            workflowDefinition.IsProtected = isProtected;
            workflowDefinition.Revision = revision;
            workflowDefinition.CreatedDatetime = createdDatetime;
            return workflowDefinition;
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 Id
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
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public String Name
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
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public String Description
        {
            get
            {
                return _Description;
            }
            set
            {
                ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Description");
            }
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String XamlDefinition
        {
            get
            {
                return _XamlDefinition;
            }
            set
            {
                ReportPropertyChanging("XamlDefinition");
                _XamlDefinition = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("XamlDefinition");
            }
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Boolean IsRunOneOnly
        {
            get
            {
                return _IsRunOneOnly;
            }
            set
            {
                ReportPropertyChanging("IsRunOneOnly");
                _IsRunOneOnly = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsRunOneOnly");
            }
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Boolean IsProtected
        {
            get
            {
                return _IsProtected;
            }
            set
            {
                ReportPropertyChanging("IsProtected");
                _IsProtected = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsProtected");
            }
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 Revision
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
       
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public DateTime CreatedDatetime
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
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "EntityEventDefinition")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<EntityEventDefinition> EntityEventDefinitions
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "EntityEventDefinition");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EntityEventDefinition>("WellaNor.Repository.RepositoryModel.FK_EntityEventDefinitions_WorkflowDefinitions_WorkflowDefinitionId", "EntityEventDefinition", value);
                }
            }
        }
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowInstance")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<WorkflowInstance> WorkflowInstances
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowInstance");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowInstance", value);
                }
            }
        }
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowSchedule")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<WorkflowSchedule> WorkflowSchedules
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowSchedule");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowSchedule", value);
                }
            }
        }
       
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "WorkflowDefinitionSkills", "Skill")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<Skill> Skills
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Skill>("WellaNor.Repository.RepositoryModel.WorkflowDefinitionSkills", "Skill");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Skill>("WellaNor.Repository.RepositoryModel.WorkflowDefinitionSkills", "Skill", value);
                }
            }
        }
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinitionSkillExpression")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<WorkflowDefinitionSkillExpression> WorkflowDefinitionSkillExpressions
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowDefinitionSkillExpression>("WellaNor.Repository.RepositoryModel.FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinitionSkillExpression");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowDefinitionSkillExpression>("WellaNor.Repository.RepositoryModel.FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinitionSkillExpression", value);
                }
            }
        }
    }
}
