namespace WellaNor.Tools.Common {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SkillExpressionConfig/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/SkillExpressionConfig/", IsNullable=false)]
    public partial class WorkflowSkillExpressionConfig {
        
        private WorkflowSkillExpressionConfigSkillExpression[] skillExpressionField;
        
        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("skillExpression")]
        public WorkflowSkillExpressionConfigSkillExpression[] skillExpression {
            get {
                return this.skillExpressionField;
            }
            set {
                this.skillExpressionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SkillExpressionConfig/")]
    public partial class WorkflowSkillExpressionConfigSkillExpression {
        
        private string nameField;
        
        private string workflowField;
        
        private string expressionField;
        
        private string processOrderField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string workflow {
            get {
                return this.workflowField;
            }
            set {
                this.workflowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string processOrder {
            get {
                return this.processOrderField;
            }
            set {
                this.processOrderField = value;
            }
        }
    }
}
