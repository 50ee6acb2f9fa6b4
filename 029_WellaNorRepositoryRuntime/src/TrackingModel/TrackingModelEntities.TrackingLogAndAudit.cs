/*
 * Maps the tracking and audit rows to Entity Framework EntityObject classes. Each scalar setter
 * calls ReportPropertyChanging, stores the value through StructuralObject.SetValidValue and then
 * calls ReportPropertyChanged. That order lets the change tracker take the original value first
 * and then mark the property modified. EdmEntityType and EdmScalarProperty tie each class and
 * property to the conceptual model's type, key and nullability. DataContract with IsReference lets
 * data-contract serializers keep shared references. Only AuditLogItemProperty navigates to another
 * entity, AuditLogItem, and it does so through the relationship manager.
 */
namespace WellaNor.Repository.Runtime.TrackingModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    // The TrackingModel entities besides AuditLogItem (TrackingModelEntities.cs): the tracking log
    // and its categories and sources, the audit modules and actions, and audit log item properties.

    [Serializable]
    [DataContract(IsReference = true, Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.Repository.TrackingModel")]
    [EdmEntityType(NamespaceName = "WellaNor.Repository.TrackingModel", Name = "TrackingLogItem")]
    public partial class TrackingLogItem : EntityObject
    {
        /// <summary>
        /// Backing fields of one tracking log row, written through the properties below so that
        /// every change is tracked.
        /// </summary>
        private int id;
        private string machineName;
        private short severity;
        private string userName;
        /// <summary>
        /// Local and UTC times are separate non-nullable columns; an unset one holds
        /// DateTime.MinValue.
        /// </summary>
        private DateTime logDatetimeLocal;
        private DateTime logDatetimeUtc;
        private string message;
        private string stackTrace;
        private string instanceName;
        /// <summary>
        /// Source and category are plain key values; this class declares no navigation property to
        /// either.
        /// </summary>
        private short trackingSourceId;
        private int trackingCategoryId;

        /// <summary>
        /// Entity key of the row, mapped as non-nullable.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id { get { return this.id; } set { this.ReportPropertyChanging("Id"); this.id = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("Id"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string MachineName { get { return this.machineName; } set { this.ReportPropertyChanging("MachineName"); this.machineName = StructuralObject.SetValidValue(value, true); this.ReportPropertyChanged("MachineName"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public short Severity { get { return this.severity; } set { this.ReportPropertyChanging("Severity"); this.severity = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("Severity"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string UserName { get { return this.userName; } set { this.ReportPropertyChanging("UserName"); this.userName = StructuralObject.SetValidValue(value, true); this.ReportPropertyChanged("UserName"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public DateTime LogDatetimeLocal { get { return this.logDatetimeLocal; } set { this.ReportPropertyChanging("LogDatetimeLocal"); this.logDatetimeLocal = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("LogDatetimeLocal"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public DateTime LogDatetimeUTC { get { return this.logDatetimeUtc; } set { this.ReportPropertyChanging("LogDatetimeUTC"); this.logDatetimeUtc = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("LogDatetimeUTC"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string Message { get { return this.message; } set { this.ReportPropertyChanging("Message"); this.message = StructuralObject.SetValidValue(value, true); this.ReportPropertyChanged("Message"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string StackTrace { get { return this.stackTrace; } set { this.ReportPropertyChanging("StackTrace"); this.stackTrace = StructuralObject.SetValidValue(value, true); this.ReportPropertyChanged("StackTrace"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string InstanceName { get { return this.instanceName; } set { this.ReportPropertyChanging("InstanceName"); this.instanceName = StructuralObject.SetValidValue(value, true); this.ReportPropertyChanged("InstanceName"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public short TrackingSourceId { get { return this.trackingSourceId; } set { this.ReportPropertyChanging("TrackingSourceId"); this.trackingSourceId = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("TrackingSourceId"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int TrackingCategoryId { get { return this.trackingCategoryId; } set { this.ReportPropertyChanging("TrackingCategoryId"); this.trackingCategoryId = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("TrackingCategoryId"); } }
    }

    [Serializable]
    [DataContract(IsReference = true, Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.Repository.TrackingModel")]
    [EdmEntityType(NamespaceName = "WellaNor.Repository.TrackingModel", Name = "TrackingCategory")]
    public partial class TrackingCategory : EntityObject
    {
        /// <summary>
        /// One tracking category row: key, required name and a flag.
        /// </summary>
        private int id;
        private string name;
        private bool isCustom;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id { get { return this.id; } set { this.ReportPropertyChanging("Id"); this.id = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("Id"); } }

        /// <summary>
        /// Required string: SetValidValue(value, false) throws a ConstraintException on null,
        /// before the field is set or the change is reported as done.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string Name { get { return this.name; } set { this.ReportPropertyChanging("Name"); this.name = StructuralObject.SetValidValue(value, false); this.ReportPropertyChanged("Name"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public bool IsCustom { get { return this.isCustom; } set { this.ReportPropertyChanging("IsCustom"); this.isCustom = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("IsCustom"); } }
    }

    [Serializable]
    [DataContract(IsReference = true, Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.Repository.TrackingModel")]
    [EdmEntityType(NamespaceName = "WellaNor.Repository.TrackingModel", Name = "TrackingSource")]
    public partial class TrackingSource : EntityObject
    {
        /// <summary>
        /// One tracking source row: key and required name.
        /// </summary>
        private int id;
        private string name;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id { get { return this.id; } set { this.ReportPropertyChanging("Id"); this.id = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("Id"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string Name { get { return this.name; } set { this.ReportPropertyChanging("Name"); this.name = StructuralObject.SetValidValue(value, false); this.ReportPropertyChanged("Name"); } }
    }

    [Serializable]
    [DataContract(IsReference = true, Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.Repository.TrackingModel")]
    [EdmEntityType(NamespaceName = "WellaNor.Repository.TrackingModel", Name = "AuditModule")]
    public partial class AuditModule : EntityObject
    {
        /// <summary>
        /// One audit module row: key and required name.
        /// </summary>
        private int id;
        private string name;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id { get { return this.id; } set { this.ReportPropertyChanging("Id"); this.id = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("Id"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string Name { get { return this.name; } set { this.ReportPropertyChanging("Name"); this.name = StructuralObject.SetValidValue(value, false); this.ReportPropertyChanged("Name"); } }
    }

    [Serializable]
    [DataContract(IsReference = true, Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.Repository.TrackingModel")]
    [EdmEntityType(NamespaceName = "WellaNor.Repository.TrackingModel", Name = "AuditModuleAction")]
    public partial class AuditModuleAction : EntityObject
    {
        private int id;
        /// <summary>
        /// Links the action to its module by key only; no navigation property is declared here.
        /// </summary>
        private int auditModuleId;
        private string name;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id { get { return this.id; } set { this.ReportPropertyChanging("Id"); this.id = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("Id"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int AuditModuleId { get { return this.auditModuleId; } set { this.ReportPropertyChanging("AuditModuleId"); this.auditModuleId = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("AuditModuleId"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string Name { get { return this.name; } set { this.ReportPropertyChanging("Name"); this.name = StructuralObject.SetValidValue(value, false); this.ReportPropertyChanged("Name"); } }
    }

    [Serializable]
    [DataContract(IsReference = true, Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.Repository.TrackingModel")]
    [EdmEntityType(NamespaceName = "WellaNor.Repository.TrackingModel", Name = "AuditLogItemProperty")]
    public partial class AuditLogItemProperty : EntityObject
    {
        /// <summary>
        /// Full name of the relationship to AuditLogItem; both navigation properties below use it,
        /// so they address the same relationship end.
        /// </summary>
        private const string AuditLogItemRelationship = "WellaNor.Repository.TrackingModel.FK_AuditLogItemProperties_AuditLogItems_AuditLogItemId";

        private int id;
        private int auditLogItemId;
        private string name;
        private string value;
        private bool isEncyrpted;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id { get { return this.id; } set { this.ReportPropertyChanging("Id"); this.id = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("Id"); } }

        /// <summary>
        /// Key of the owning audit log item, kept as a scalar beside the AuditLogItem navigation.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int AuditLogItemId { get { return this.auditLogItemId; } set { this.ReportPropertyChanging("AuditLogItemId"); this.auditLogItemId = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("AuditLogItemId"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string Name { get { return this.name; } set { this.ReportPropertyChanging("Name"); this.name = StructuralObject.SetValidValue(value, false); this.ReportPropertyChanged("Name"); } }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string Value { get { return this.value; } set { this.ReportPropertyChanging("Value"); this.value = StructuralObject.SetValidValue(value, true); this.ReportPropertyChanged("Value"); } }

        /// <summary>
        /// The column keeps its stored spelling, as the clients send it.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public bool IsEncyrpted { get { return this.isEncyrpted; } set { this.ReportPropertyChanging("IsEncyrpted"); this.isEncyrpted = StructuralObject.SetValidValue(value); this.ReportPropertyChanged("IsEncyrpted"); } }

        /// <summary>
        /// XmlIgnore and SoapIgnore keep the navigation out of XML and SOAP serialization, while
        /// DataMember keeps it in data-contract serialization, where IsReference resolves repeated
        /// references.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("WellaNor.Repository.TrackingModel", "FK_AuditLogItemProperties_AuditLogItems_AuditLogItemId", "AuditLogItem")]
        public AuditLogItem AuditLogItem
        {
            // Reads the Value of the related reference, which stays null until the AuditLogItem is
            // loaded or attached; the setter changes the relationship through that same reference.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AuditLogItem>(AuditLogItemRelationship, "AuditLogItem").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AuditLogItem>(AuditLogItemRelationship, "AuditLogItem").Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<AuditLogItem> AuditLogItemReference
        {
            // Returns the EntityReference itself, so it can be loaded explicitly or its key read
            // without the related object.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AuditLogItem>(AuditLogItemRelationship, "AuditLogItem"); }
            set
            {
                // A null value is ignored; otherwise InitializeRelatedReference takes over a
                // reference built apart from this entity, such as one a serializer rebuilt.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AuditLogItem>(AuditLogItemRelationship, "AuditLogItem", value);
                }
            }
        }
    }
}
