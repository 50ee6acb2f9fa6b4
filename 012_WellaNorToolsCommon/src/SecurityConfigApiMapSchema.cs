namespace WellaNor.Tools.Common {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    public partial class securityConfigRoleAssignments {
        
        private securityConfigRoleAssignmentsRoleAssignment[] roleAssignmentField;
        
        private string scopeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("roleAssignment")]
        public securityConfigRoleAssignmentsRoleAssignment[] roleAssignment {
            get {
                return this.roleAssignmentField;
            }
            set {
                this.roleAssignmentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scope {
            get {
                return this.scopeField;
            }
            set {
                this.scopeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    public partial class securityConfigRoleAssignmentsRoleAssignment {
        
        private string[] identityField;
        
        private string roleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("identity")]
        public string[] identity {
            get {
                return this.identityField;
            }
            set {
                this.identityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string role {
            get {
                return this.roleField;
            }
            set {
                this.roleField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    public enum securityConfigTaskPermissionType {
        
        /// <remarks/>
        Read,
        
        /// <remarks/>
        Write,
        
        /// <remarks/>
        ReadWrite,
    }
}
