namespace WellaNor.Tools.Common {
    using System.Xml.Serialization;

    // Classes for Schemas/CustomOperationConfig.xsd (xsd.exe style).

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/CustomOperationConfig/")]
    [XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/CustomOperationConfig/", IsNullable=false)]
    public partial class customOperations {
        /// <remarks/>
        [XmlElementAttribute("operation")]
        public customOperationsOperation[] operation { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/CustomOperationConfig/")]
    public partial class customOperationsOperation {
        /// <remarks/>
        [XmlArrayItemAttribute("state", IsNullable=false)]
        public string[] machineStates { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute("task", IsNullable=false)]
        public string[] authorizedTasks { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string displayName { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string iconUri { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public int menuOrderIndex { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string uriTemplate { get; set; }
    }
}
