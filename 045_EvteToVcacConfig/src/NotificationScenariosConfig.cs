using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.evteto.com/schemas/2013/NotificationScenariosConfig/")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.evteto.com/schemas/2013/NotificationScenariosConfig/", IsNullable=false)]
public class notificationScenariosConfig {
    
    private notificationScenariosConfigNotificationScenario[] notificationScenarioField;
    
    private string versionField;

    [System.Xml.Serialization.XmlElement("notificationScenario")]
    public notificationScenariosConfigNotificationScenario[] notificationScenario {
        get {
            return this.notificationScenarioField;
        }
        set {
            this.notificationScenarioField = value;
        }
    }

    [System.Xml.Serialization.XmlAttribute()]
    public string version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.evteto.com/schemas/2013/NotificationScenariosConfig/")]
public class notificationScenariosConfigNotificationScenario {
    
    private string idField;
    
    private string nameField;
    
    private string descriptionField;
    
    private bool enabledField;
    
    private bool enabledFieldSpecified;

    [System.Xml.Serialization.XmlAttribute()]
    public string id {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }

    [System.Xml.Serialization.XmlAttribute()]
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }

    [System.Xml.Serialization.XmlAttribute()]
    public string description {
        get {
            return this.descriptionField;
        }
        set {
            this.descriptionField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttribute()]
    public bool enabled {
        get {
            return this.enabledField;
        }
        set {
            this.enabledField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool enabledSpecified {
        get {
            return this.enabledFieldSpecified;
        }
        set {
            this.enabledFieldSpecified = value;
        }
    }
}
