/*
 * Holds one outgoing e-mail as an entity that an Entity Framework ObjectContext can track.
 * Recipient, title and creation time are required, while sender, SMTP server and port, user name,
 * password text and body may be left null. Each setter reports the change before and after writing
 * and checks the value with StructuralObject.SetValidValue, so a null for a required string
 * throws. CreateEmailRequest fills only the required members, and the rest are assigned one by one
 * afterwards.
 */
namespace WellaNor.Repository.Runtime.CoreModel {
    
    /// <summary>
    /// Declares no relationships, so the entity stands alone and is read and written only through
    /// its scalar members.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.CoreModel")]
    [global::System.Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.CoreModel", Name="EmailRequest")]
    public class EmailRequest : global::System.Data.Objects.DataClasses.EntityObject {
        #region Factory Method
    
        /// <summary>
        /// Create a new EmailRequest object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="emailTo">Initial value of the EmailTo property.</param>
        /// <param name="title">Initial value of the Title property.</param>
        /// <param name="createdDatetime">Initial value of the CreatedDatetime property.</param>
        public static EmailRequest CreateEmailRequest(int id, string emailTo, string title, global::System.DateTime createdDatetime) {
            // A null emailTo or title throws a ConstraintException from the matching setter.
            // createdDatetime is stored as given, with no check of its Kind or range here.
            EmailRequest emailRequest = new EmailRequest();
            emailRequest.Id = id;
            emailRequest.EmailTo = emailTo;
            emailRequest.Title = title;
            emailRequest.CreatedDatetime = createdDatetime;
            return emailRequest;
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
                // Change events fire only when the key really changes. The other setters in this
                // class report every assignment.
                if (_Id != value) {
                    this.ReportPropertyChanging("Id");
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        /// <summary>
        /// Required recipient text. The false passed to SetValidValue below makes a null assignment
        /// throw and leaves the old value in place.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public string EmailTo
        {
            get {
                return _EmailTo;
            }
            set {
                this.ReportPropertyChanging("EmailTo");
                _EmailTo = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("EmailTo");
            }
        }
        private string _EmailTo;

        /// <summary>
        /// Optional. A null sender is stored as null and not replaced with any default here.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EmailFrom
        {
            get {
                return _EmailFrom;
            }
            set {
                this.ReportPropertyChanging("EmailFrom");
                _EmailFrom = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("EmailFrom");
            }
        }
        private string _EmailFrom;

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string SmtpServer
        {
            get {
                return _SmtpServer;
            }
            set {
                this.ReportPropertyChanging("SmtpServer");
                _SmtpServer = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SmtpServer");
            }
        }
        private string _SmtpServer;

        /// <summary>
        /// Nullable int: null means no port is stored, which is different from 0. SetValidValue
        /// returns either value unchanged.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> SmtpPort
        {
            get {
                return _SmtpPort;
            }
            set {
                this.ReportPropertyChanging("SmtpPort");
                _SmtpPort = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SmtpPort");
            }
        }
        private global::System.Nullable<int> _SmtpPort;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string UserName
        {
            get {
                return _UserName;
            }
            set {
                this.ReportPropertyChanging("UserName");
                _UserName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserName");
            }
        }
        private string _UserName;

        /// <summary>
        /// The entity applies no transformation: the setter stores, and the getter returns, exactly
        /// the string it was given.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EncrytpedPassword
        {
            get {
                return _EncrytpedPassword;
            }
            set {
                this.ReportPropertyChanging("EncrytpedPassword");
                _EncrytpedPassword = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("EncrytpedPassword");
            }
        }
        private string _EncrytpedPassword;

        /// <summary>
        /// Required like EmailTo, so null throws. An empty string is accepted.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public string Title
        {
            get {
                return _Title;
            }
            set { 
                this.ReportPropertyChanging("Title");
                _Title = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Title");
            }
        }
        private string _Title;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string Body
        {
            get {
                return _Body;
            }
            set {
                this.ReportPropertyChanging("Body");
                _Body = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Body");
            }
        }
        private string _Body;

        /// <summary>
        /// Required DateTime. An EmailRequest created with new instead of the factory holds
        /// default(DateTime) here until it is assigned.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime CreatedDatetime
        {
            get {
                return _CreatedDatetime;
            }
            set {
                this.ReportPropertyChanging("CreatedDatetime");
                _CreatedDatetime = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CreatedDatetime");
            }
        }
        private global::System.DateTime _CreatedDatetime;

        #endregion
    }
}
