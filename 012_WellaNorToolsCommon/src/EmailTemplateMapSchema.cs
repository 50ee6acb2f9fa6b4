namespace WellaNor.Tools.Common {
    using System.Xml.Serialization;

    // Classes for Schemas/EmailTemplateConfig.xsd (xsd.exe style).

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/EmailTemplateConfig/")]
    [XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/EmailTemplateConfig/", IsNullable=false)]
    public partial class emailTemplateConfig {
        /// <remarks/>
        [XmlElementAttribute("template")]
        public emailTemplateConfigTemplate[] template { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/EmailTemplateConfig/")]
    public partial class emailTemplateConfigTemplate {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string displayName { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string description { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string subjectXslt { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string bodyXslt { get; set; }
    }
}
