namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [DataContract(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowDefinitionSkillExpression")]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class WorkflowDefinitionSkillExpression : EntityObject
    {
        private Int32 _Id;
        private String _Name;
        private String _Expression;
        private Int16 _ProcessOrder;

        public static WorkflowDefinitionSkillExpression CreateWorkflowDefinitionSkillExpression(Int32 id, String name, String expression, Int16 processOrder)
        {
            WorkflowDefinitionSkillExpression skillExpression = new WorkflowDefinitionSkillExpression();
            skillExpression.Id = id;
            skillExpression.Name = name;
            skillExpression.Expression = expression;
            skillExpression.ProcessOrder = processOrder;
            return skillExpression;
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
        public String Expression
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
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Int16 ProcessOrder
        {
            get
            {
                return _ProcessOrder;
            }
            set
            {
                ReportPropertyChanging("ProcessOrder");
                _ProcessOrder = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ProcessOrder");
            }
        }
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinition")]
        [DataMemberAttribute()]
        [System.Xml.Serialization.SoapIgnore()]
        [System.Xml.Serialization.XmlIgnore()]
        public WorkflowDefinition WorkflowDefinition
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinition").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinition").Value = value;
            }
        }
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<WorkflowDefinition> WorkflowDefinitionReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinition");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowDefinitionSkillExpressions_WorkflowDefinitions_WorkflowDefintionId", "WorkflowDefinition", value);
                }
            }
        }
    }
}
