namespace WellaNor.LicensingModel {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/Licensing/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/Licensing/", IsNullable=false)]
    public class wellaNorLicense {
        
        private wellaNorLicenseProduct productField;
        
        private string serialNumberField;
        
        private string signatureField;
        
        private string versionField;
        
        public wellaNorLicenseProduct product {
            get {
                return this.productField;
            }
            set {
                this.productField = value;
            }
        }
        
        public string serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        public string signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/Licensing/")]
    public class wellaNorLicenseProduct {
        
        private wellaNorLicenseProductFeature[] featureField;
        
        private string nameField;
        
        private string versionField;
        
        private string expiresField;
        
        private string userField;
        
        private string virtualSocketField;
        
        private string physicalSocketField;
        
        private string averageVirtualDesktopsPerTimeSpanField;
        
        private string averageVirtualServersPerTimeSpanField;
        
        private string averageCloudMachinesPerTimeSpanField;
        
        private string averagePhysicalMachinesPerTimeSpanField;
        
        private string averageWorkstationMachinesPerTimeSpanField;
        
        private string averageServerMachinesPerTimeSpanField;
        
        private string virtualDesktopsTimeSpanField;
        
        private string virtualServersTimeSpanField;
        
        private string cloudMachinesTimeSpanField;
        
        private string physicalMachinesTimeSpanField;
        
        private string workstationMachinesTimeSpanField;
        
        private string serverMachinesTimeSpanField;
        
        private string typeField;
        
        private string companyField;
        
        [System.Xml.Serialization.XmlElementAttribute("feature")]
        public wellaNorLicenseProductFeature[] feature {
            get {
                return this.featureField;
            }
            set {
                this.featureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string expires {
            get {
                return this.expiresField;
            }
            set {
                this.expiresField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string virtualSocket {
            get {
                return this.virtualSocketField;
            }
            set {
                this.virtualSocketField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string physicalSocket {
            get {
                return this.physicalSocketField;
            }
            set {
                this.physicalSocketField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string averageVirtualDesktopsPerTimeSpan {
            get {
                return this.averageVirtualDesktopsPerTimeSpanField;
            }
            set {
                this.averageVirtualDesktopsPerTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string averageVirtualServersPerTimeSpan {
            get {
                return this.averageVirtualServersPerTimeSpanField;
            }
            set {
                this.averageVirtualServersPerTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string averageCloudMachinesPerTimeSpan {
            get {
                return this.averageCloudMachinesPerTimeSpanField;
            }
            set {
                this.averageCloudMachinesPerTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string averagePhysicalMachinesPerTimeSpan {
            get {
                return this.averagePhysicalMachinesPerTimeSpanField;
            }
            set {
                this.averagePhysicalMachinesPerTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string averageWorkstationMachinesPerTimeSpan {
            get {
                return this.averageWorkstationMachinesPerTimeSpanField;
            }
            set {
                this.averageWorkstationMachinesPerTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string averageServerMachinesPerTimeSpan {
            get {
                return this.averageServerMachinesPerTimeSpanField;
            }
            set {
                this.averageServerMachinesPerTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string virtualDesktopsTimeSpan {
            get {
                return this.virtualDesktopsTimeSpanField;
            }
            set {
                this.virtualDesktopsTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string virtualServersTimeSpan {
            get {
                return this.virtualServersTimeSpanField;
            }
            set {
                this.virtualServersTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string cloudMachinesTimeSpan {
            get {
                return this.cloudMachinesTimeSpanField;
            }
            set {
                this.cloudMachinesTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string physicalMachinesTimeSpan {
            get {
                return this.physicalMachinesTimeSpanField;
            }
            set {
                this.physicalMachinesTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string workstationMachinesTimeSpan {
            get {
                return this.workstationMachinesTimeSpanField;
            }
            set {
                this.workstationMachinesTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string serverMachinesTimeSpan {
            get {
                return this.serverMachinesTimeSpanField;
            }
            set {
                this.serverMachinesTimeSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/Licensing/")]
    public class wellaNorLicenseProductFeature {
        
        private string userField;
        
        private string virtualSocketField;
        
        private string physicalSocketField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string virtualSocket {
            get {
                return this.virtualSocketField;
            }
            set {
                this.virtualSocketField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string physicalSocket {
            get {
                return this.physicalSocketField;
            }
            set {
                this.physicalSocketField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
