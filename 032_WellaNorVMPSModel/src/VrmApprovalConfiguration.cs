#pragma warning disable 1591

namespace WellaNor.VMPS.Model {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class VrmApprovalConfiguration {
        
        private System.Guid[] vrmGroupField;
        
        private string nameField;

        [System.Xml.Serialization.XmlElementAttribute("VrmGroup")]
        public System.Guid[] VrmGroup {
            get {
                return this.vrmGroupField;
            }
            set {
                this.vrmGroupField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

    }

}

#pragma warning restore 1591
