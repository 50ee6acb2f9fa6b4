namespace WellaNor.Tools.Common {
    using System.Xml.Serialization;

    // Classes for Schemas/SecurityConfig.xsd (xsd.exe style); the role-assignment classes and the
    // permission type enum are in SecurityConfigApiMapSchema.cs.

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    [XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/", IsNullable=false)]
    public partial class securityConfig {
        /// <remarks/>
        [XmlArrayItemAttribute("task", IsNullable=false)]
        public securityConfigTask[] tasks { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute("role", IsNullable=false)]
        public securityConfigRole[] roles { get; set; }

        /// <remarks/>
        [XmlElementAttribute("roleAssignments")]
        public securityConfigRoleAssignments[] roleAssignments { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string application { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string model { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string version { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    public partial class securityConfigTask {
        /// <remarks/>
        [XmlElementAttribute("permission")]
        public securityConfigTaskPermission[] permission { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    public partial class securityConfigTaskPermission {
        /// <remarks/>
        [XmlElementAttribute("entityFilter")]
        public securityConfigTaskPermissionEntityFilter[] entityFilter { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public securityConfigTaskPermissionType type { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string entity { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    public partial class securityConfigTaskPermissionEntityFilter {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string property { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string expression { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/SecurityConfig/")]
    public partial class securityConfigRole {
        /// <remarks/>
        [XmlElementAttribute("task")]
        public string[] task { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name { get; set; }
    }
}
