/*
 * Stores a named e-mail template as an Entity Framework entity, with a required subject template
 * and body template alongside an optional display name and description. Setters report each change
 * to the object context and pass values through StructuralObject.SetValidValue, which throws on
 * null for the required Name, SubjectTemplate and BodyTemplate. The class only holds the text, and
 * no placeholder substitution happens in it.
 */
namespace WellaNor.Repository.Runtime.CoreModel {
    
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.CoreModel")]
    [global::System.Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.CoreModel", Name="EmailTemplate")]
    public class EmailTemplate : global::System.Data.Objects.DataClasses.EntityObject {

        #region Factory Method
    
        /// <summary>
        /// Create a new EmailTemplate object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="subjectTemplate">Initial value of the SubjectTemplate property.</param>
        /// <param name="bodyTemplate">Initial value of the BodyTemplate property.</param>
        public static EmailTemplate CreateEmailTemplate(int id, string name, string subjectTemplate, string bodyTemplate) {
            // Takes every non-nullable string, so null for name, subjectTemplate or bodyTemplate
            // throws from the matching setter. DisplayName and Description stay null until set.
            EmailTemplate emailTemplate = new EmailTemplate();
            emailTemplate.Id = id;
            emailTemplate.Name = name;
            emailTemplate.SubjectTemplate = subjectTemplate;
            emailTemplate.BodyTemplate = bodyTemplate;
            return emailTemplate;
        }
        #endregion

        #region Primitive Properties

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public int Id
        {
            get {
                return _Id;
            }
            set {
                // Change events fire only when the key differs. Assigning the current Id again
                // raises nothing.
                if (_Id != value) {
                    this.ReportPropertyChanging("Id");
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public string Name
        {
            get {
                return _Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        /// <summary>
        /// Optional. The true passed to SetValidValue lets null through, so the display name can be
        /// cleared.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string DisplayName
        {
            get {
                return _DisplayName;
            }
            set {
                this.ReportPropertyChanging("DisplayName");
                _DisplayName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DisplayName");
            }
        }
        private string _DisplayName;

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Description
        {
            get {
                return _Description;
            }
            set {
                this.ReportPropertyChanging("Description");
                _Description = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }
        private string _Description;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public string SubjectTemplate
        {
            get {
                return _SubjectTemplate;
            }
            set {
                // Non-nullable: null throws after ReportPropertyChanging has run, and
                // _SubjectTemplate keeps its previous text. An empty string is accepted.
                this.ReportPropertyChanging("SubjectTemplate");
                _SubjectTemplate = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("SubjectTemplate");
            }
        }
        private string _SubjectTemplate;

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string BodyTemplate
        {
            get {
                return _BodyTemplate;
            }
            set { 
                // Same rule as SubjectTemplate. Assigning "" succeeds, while assigning null throws
                // and leaves the old body in place.
                this.ReportPropertyChanging("BodyTemplate");
                _BodyTemplate = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("BodyTemplate");
            }
        }
        private string _BodyTemplate;

        #endregion
    }
}
