namespace WellaNor.Tools.Common {
    using System.Xml.Serialization;

    // Classes for Schemas/PackageExportConfig.xsd and Schemas/PackageImportConfig.xsd (xsd.exe style).

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageExportConfig/")]
    [XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/PackageExportConfig/", IsNullable=false)]
    public partial class packageExport {
        /// <remarks/>
        [XmlArrayItemAttribute("assembly", IsNullable=false)]
        public packageExportAssembly[] packagedAssemblies { get; set; }

        /// <remarks/>
        public packageExportPackagedWorkflows packagedWorkflows { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute("file", IsNullable=false)]
        public packageExportFile[] packagedFiles { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageExportConfig/")]
    public partial class packageExportAssembly {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string model { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageExportConfig/")]
    public partial class packageExportPackagedWorkflows {
        /// <remarks/>
        [XmlElementAttribute("workflow")]
        public packageExportPackagedWorkflowsWorkflow[] workflow { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool includeSkills { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool includeEvents { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool includeSchedules { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageExportConfig/")]
    public partial class packageExportPackagedWorkflowsWorkflow {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string description { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageExportConfig/")]
    public partial class packageExportFile {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string description { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageImportConfig/")]
    [XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/PackageImportConfig/", IsNullable=false)]
    public partial class packageImport {
        /// <remarks/>
        [XmlArrayItemAttribute("assembly", IsNullable=false)]
        public packageImportAssembly[] packagedAssemblies { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute("workflow", IsNullable=false)]
        public packageImportWorkflow[] packagedWorkflows { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute("file", IsNullable=false)]
        public packageImportFile[] packagedFiles { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageImportConfig/")]
    public partial class packageImportAssembly {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string model { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageImportConfig/")]
    public partial class packageImportWorkflow {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string skills { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string description { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/PackageImportConfig/")]
    public partial class packageImportFile {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string description { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }
}
