namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [DataContract(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="Skill")]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class Skill : EntityObject
    {
        private Int32 _Id;
        private String _Name;

        public static Skill CreateSkill(Int32 id, String name)
        {
            Skill skill = new Skill();
            skill.Id = id;
            skill.Name = name;
            return skill;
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
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "DEMSkills", "DEM")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<DEM> DEMs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DEM>("WellaNor.Repository.RepositoryModel.DEMSkills", "DEM");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DEM>("WellaNor.Repository.RepositoryModel.DEMSkills", "DEM", value);
                }
            }
        }
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "WorkflowInstanceSkills", "WorkflowInstance")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<WorkflowInstance> WorkflowInstances
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowInstance>("WellaNor.Repository.RepositoryModel.WorkflowInstanceSkills", "WorkflowInstance");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowInstance>("WellaNor.Repository.RepositoryModel.WorkflowInstanceSkills", "WorkflowInstance", value);
                }
            }
        }
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "WorkflowDefinitionSkills", "WorkflowDefinition")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public EntityCollection<WorkflowDefinition> WorkflowDefinitions
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.WorkflowDefinitionSkills", "WorkflowDefinition");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.WorkflowDefinitionSkills", "WorkflowDefinition", value);
                }
            }
        }
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_Skills_SkillGroups_SkillGroupId", "SkillGroup")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public SkillGroup SkillGroup
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SkillGroup>("WellaNor.Repository.RepositoryModel.FK_Skills_SkillGroups_SkillGroupId", "SkillGroup").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SkillGroup>("WellaNor.Repository.RepositoryModel.FK_Skills_SkillGroups_SkillGroupId", "SkillGroup").Value = value;
            }
        }
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<SkillGroup> SkillGroupReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SkillGroup>("WellaNor.Repository.RepositoryModel.FK_Skills_SkillGroups_SkillGroupId", "SkillGroup");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<SkillGroup>("WellaNor.Repository.RepositoryModel.FK_Skills_SkillGroups_SkillGroupId", "SkillGroup", value);
                }
            }
        }
    }
}
