namespace WellaNor.ManagementModel {
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.Request in the schema.
    /// </summary>
    /// <KeyProperties>
    /// RequestID
    /// </KeyProperties>
    [global::System.Serializable]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("RequestID")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Request : global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// IsReference on the data contract makes the serializer keep object identity. Two-way
        /// links, such as Request to ProvisioningGroup and back through Requests, are then written
        /// once instead of looping.
        /// </summary>
        private global::System.Guid _RequestID;
        private global::System.Nullable<global::System.DateTime> _RequestDate;
        private string _RequestComments;
        private string _RequestFilter;
        private global::System.Nullable<global::System.DateTime> _CompleteDate;
        /// <summary>
        /// A plain byte with no null state, so a request whose type was never set has type 0.
        /// </summary>
        private byte _RequestTypeID;
        private global::System.Nullable<long> _ReasonFlags;
        private string _RequestDescription;
        private global::System.Nullable<long> _Flags;
        private string _Text1;
        private string _Text2;
        private string _RequestState;
        private global::System.Nullable<global::System.Guid> _WorkflowID;
        /// <summary>
        /// Records made with new start with empty collections. The data contract serializer does
        /// not run field initializers, so a deserialized record holds only what the payload set.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<RequestAudit> _RequestAudits = new global::System.Collections.ObjectModel.Collection<RequestAudit>();
        private global::System.Collections.ObjectModel.Collection<RequestProperty> _RequestProperties = new global::System.Collections.ObjectModel.Collection<RequestProperty>();
        #region Primitive Properties
        /// <summary>
        /// There are no comments for RequestID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid RequestID {
            get {
                return _RequestID;
            }
            set {
                // Setters raise PropertyChanged only when the new value differs, so re-assigning
                // the same key sends nothing to a binding or tracking listener.
                if ((_RequestID != value)) {
                    _RequestID = value;
                    this.OnPropertyChanged("RequestID");
                }
            }
        }
        /// <summary>
        /// There are no comments for RequestDate in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> RequestDate {
            get {
                return _RequestDate;
            }
            set {
                // DateTime equality compares ticks only, so a value that differs from the current
                // one only in Kind is treated as unchanged, and its Kind is not stored. Null
                // against a value counts as a change; null against null does not.
                if ((_RequestDate != value)) {
                    _RequestDate = value;
                    this.OnPropertyChanged("RequestDate");
                }
            }
        }
        /// <summary>
        /// There are no comments for RequestComments in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestComments {
            get {
                return _RequestComments;
            }
            set {
                // String inequality here is ordinal and case-sensitive. Changing "abc" to "ABC"
                // raises a change, while assigning an equal string raises none.
                if ((_RequestComments != value)) {
                    _RequestComments = value;
                    this.OnPropertyChanged("RequestComments");
                }
            }
        }
        /// <summary>
        /// There are no comments for RequestFilter in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestFilter {
            get {
                return _RequestFilter;
            }
            set {
                if ((_RequestFilter != value)) {
                    _RequestFilter = value;
                    this.OnPropertyChanged("RequestFilter");
                }
            }
        }
        /// <summary>
        /// There are no comments for CompleteDate in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> CompleteDate {
            get {
                return _CompleteDate;
            }
            set {
                if ((_CompleteDate != value)) {
                    _CompleteDate = value;
                    this.OnPropertyChanged("CompleteDate");
                }
            }
        }
        /// <summary>
        /// There are no comments for RequestTypeID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte RequestTypeID {
            get {
                return _RequestTypeID;
            }
            set {
                if ((_RequestTypeID != value)) {
                    _RequestTypeID = value;
                    this.OnPropertyChanged("RequestTypeID");
                }
            }
        }
        /// <summary>
        /// There are no comments for ReasonFlags in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> ReasonFlags {
            get {
                return _ReasonFlags;
            }
            set {
                if ((_ReasonFlags != value)) {
                    _ReasonFlags = value;
                    this.OnPropertyChanged("ReasonFlags");
                }
            }
        }
        /// <summary>
        /// There are no comments for RequestDescription in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestDescription {
            get {
                return _RequestDescription;
            }
            set {
                if ((_RequestDescription != value)) {
                    _RequestDescription = value;
                    this.OnPropertyChanged("RequestDescription");
                }
            }
        }
        /// <summary>
        /// There are no comments for Flags in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> Flags {
            get {
                return _Flags;
            }
            set {
                if ((_Flags != value)) {
                    _Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }
        /// <summary>
        /// There are no comments for Text1 in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text1 {
            get {
                return _Text1;
            }
            set {
                if ((_Text1 != value)) {
                    _Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }
        /// <summary>
        /// There are no comments for Text2 in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text2 {
            get {
                return _Text2;
            }
            set {
                if ((_Text2 != value)) {
                    _Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }
        /// <summary>
        /// There are no comments for RequestState in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestState {
            get {
                return _RequestState;
            }
            set {
                if ((_RequestState != value)) {
                    _RequestState = value;
                    this.OnPropertyChanged("RequestState");
                }
            }
        }
        /// <summary>
        /// There are no comments for WorkflowID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Guid> WorkflowID {
            get {
                return _WorkflowID;
            }
            set {
                if ((_WorkflowID != value)) {
                    _WorkflowID = value;
                    this.OnPropertyChanged("WorkflowID");
                }
            }
        }
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for Host in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Host Host {
            // Single-entity links are plain auto-properties and raise no PropertyChanged, so a
            // listener on this record is not told when they change.
            get;
            set;
        }
        /// <summary>
        /// There are no comments for RequestAudits in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<RequestAudit> RequestAudits {
            get {
                return _RequestAudits;
            }
            set {
                // A null assignment is ignored and the previous collection stays. A non-null
                // collection replaces the old one by reference, so later edits the caller makes to
                // it show through here. No PropertyChanged is raised when a collection is swapped.
                if ((value != null)) {
                    _RequestAudits = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for VirtualMachine in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachine VirtualMachine {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for VirtualMachineTemplate in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachineTemplate VirtualMachineTemplate {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for ProvisioningGroup in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public ProvisioningGroup ProvisioningGroup {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for User in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public User RequestUser {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for RequestProperties in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<RequestProperty> RequestProperties {
            get {
                return _RequestProperties;
            }
            set {
                if ((value != null)) {
                    _RequestProperties = value;
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed must match the property's own name exactly, because bindings and change
        /// tracking match on that string. With no subscribers, no event arguments are created.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Being internal and without DataMember, this view is skipped by the data contract
        /// serializer. The byte in RequestTypeID is the only stored form.
        /// </summary>
        internal WellaNor.ManagementModel.RequestTypeT RequestTypeT { 
            get {
                // The cast is not checked, so a stored byte with no matching RequestTypeT member
                // still converts without error and comes back as a bare number.
                return (WellaNor.ManagementModel.RequestTypeT)RequestTypeID;
            }
            set {
                // Writing goes through RequestTypeID, so listeners see a change named
                // "RequestTypeID", never "RequestTypeT", and only when the byte actually differs.
                // If RequestTypeT has an underlying type wider than byte, the default unchecked
                // cast keeps only the low eight bits, so 300 would be stored as 44.
                RequestTypeID = (byte)value; 
            }
        }
    }
}

namespace WellaNor.ManagementModel {
    /// <summary>
    /// There are no comments for Announcement in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Name
    /// Culture
    /// </KeyProperties>
    [global::System.Serializable]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Data.Services.Common.DataServiceKeyAttribute(new string[] {
            "Name",
            "Culture"})]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Announcement : global::System.ComponentModel.INotifyPropertyChanged {
        // Name and Culture together form the key, so the same announcement name can appear once
        // for each culture.
        private string _Name;
        private string _Culture;
        private string _Message;
        // A LastUpdate that is never set stays at DateTime.MinValue rather than null, unlike the
        // nullable dates on Request.
        private System.DateTime _LastUpdate;
        #region Primitive Properties
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                if ((_Name != value)) {
                    _Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// There are no comments for Culture in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Culture {
            get {
                return _Culture;
            }
            set {
                if ((_Culture != value)) {
                    _Culture = value;
                    this.OnPropertyChanged("Culture");
                }
            }
        }
        /// <summary>
        /// There are no comments for Message in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return _Message;
            }
            set {
                if ((_Message != value)) {
                    _Message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }
        /// <summary>
        /// There are no comments for LastUpdate in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastUpdate {
            get {
                return _LastUpdate;
            }
            set {
                if ((_LastUpdate != value)) {
                    _LastUpdate = value;
                    this.OnPropertyChanged("LastUpdate");
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}

namespace WellaNor.ManagementModel {
    /// <summary>
    /// There are no comments for WellaNor.ManagementModel.HostReservationPolicy in the schema.
    /// </summary>
    /// <KeyProperties>
    /// id
    /// </KeyProperties>
    [global::System.Serializable]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("id")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class HostReservationPolicy : global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// The key attribute names this property by the string "id". Renaming the property without
        /// updating the attribute leaves the record without a key the data service client can find.
        /// The lower-case names are used as they stand on the wire.
        /// </summary>
        private global::System.Guid _id;
        /// <summary>
        /// A lastmodified that is never set stays at DateTime.MinValue.
        /// </summary>
        private System.DateTime _lastmodified;
        private string _name;
        private string _description;
        private global::System.Collections.ObjectModel.Collection<HostReservation> _HostReservations = new global::System.Collections.ObjectModel.Collection<HostReservation>();
        private global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate> _VirtualMachineTemplates = new global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate>();
        #region Primitive Properties
        /// <summary>
        /// There are no comments for id in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid id {
            get {
                return _id;
            }
            set {
                // A new record already holds Guid.Empty, so assigning Guid.Empty to it raises no
                // change.
                if ((_id != value)) {
                    _id = value;
                    this.OnPropertyChanged("id");
                }
            }
        }
        /// <summary>
        /// There are no comments for lastmodified in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime lastmodified {
            get {
                return _lastmodified;
            }
            set {
                if ((_lastmodified != value)) {
                    _lastmodified = value;
                    this.OnPropertyChanged("lastmodified");
                }
            }
        }
        /// <summary>
        /// There are no comments for name in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string name {
            get {
                return _name;
            }
            set {
                if ((_name != value)) {
                    _name = value;
                    this.OnPropertyChanged("name");
                }
            }
        }
        /// <summary>
        /// There are no comments for description in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string description {
            get {
                return _description;
            }
            set {
                if ((_description != value)) {
                    _description = value;
                    this.OnPropertyChanged("description");
                }
            }
        }
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for HostReservations in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostReservation> HostReservations {
            get {
                return _HostReservations;
            }
            set {
                if ((value != null)) {
                    _HostReservations = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for VirtualMachineTemplates in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate> VirtualMachineTemplates {
            get {
                return _VirtualMachineTemplates;
            }
            set {
                if ((value != null)) {
                    _VirtualMachineTemplates = value;
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}

namespace WellaNor.ManagementModel {
    /// <summary>
    /// There are no comments for ProvisioningGroup in the schema.
    /// </summary>
    /// <KeyProperties>
    /// GroupID
    /// </KeyProperties>
    [global::System.Serializable]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("GroupID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class ProvisioningGroup : global::System.ComponentModel.INotifyPropertyChanged {
        public string TenantID { get; set; }

        /// <summary>
        /// These identifiers are shared by every instance. They are static readonly rather than
        /// const, so assemblies that use them read the value at run time instead of copying it in
        /// when they are compiled.
        /// </summary>
        public static readonly global::System.Guid OwnerApprovalGroupGuid = new global::System.Guid("D80DA1FD-7157-4166-95DE-2F7F43D651FE");
        public static readonly global::System.Guid ProvisionMachineGuid = new global::System.Guid("78AA552C-72C7-476c-9059-AA3AEAA93EDA");
        /// <summary>
        /// The fields cannot be reassigned and strings are immutable, so these role names stay as
        /// written for the life of the process.
        /// </summary>
        public static readonly string AdministratorRole = "Group Administrator";
        public static readonly string ApproverRole = "Approver";
        public static readonly string SupportRole = "VRM Support";
        public static readonly string UserRole = "VRM User";
        
        private global::System.Guid _GroupID;
        private string _GroupName;
        private string _GroupDescription;
        private string _AdContainer;
        private string _AdministratorEmail;
        private global::System.Nullable<bool> _IsTestGroup;
        private global::System.Nullable<long> _Flags;
        private string _Text1;
        private string _Text2;
        /// <summary>
        /// Nullable, so null is a separate state from 0, and the setter treats a move between them
        /// as a change.
        /// </summary>
        private global::System.Nullable<byte> _GroupType;
        /// <summary>
        /// Each of these collections starts empty, and a null assignment through its property
        /// leaves it in place.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<HostReservation> _HostReservations = new global::System.Collections.ObjectModel.Collection<HostReservation>();
        private global::System.Collections.ObjectModel.Collection<Request> _Requests = new global::System.Collections.ObjectModel.Collection<Request>();
        private global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate> _VirtualMachineTemplates = new global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate>();
        private global::System.Collections.ObjectModel.Collection<User> _Users = new global::System.Collections.ObjectModel.Collection<User>();
        private global::System.Collections.ObjectModel.Collection<ProvisioningGroupProperty> _ProvisioningGroupProperties = new global::System.Collections.ObjectModel.Collection<ProvisioningGroupProperty>();
        private global::System.Collections.ObjectModel.Collection<UserLog> _UserLogs = new global::System.Collections.ObjectModel.Collection<UserLog>();
        private global::System.Collections.ObjectModel.Collection<ApprovalInstanceItem> _ApprovalInstanceItems = new global::System.Collections.ObjectModel.Collection<ApprovalInstanceItem>();
        #region Primitive Properties
        /// <summary>
        /// There are no comments for GroupID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid GroupID {
            get {
                return _GroupID;
            }
            set {
                if ((_GroupID != value)) {
                    _GroupID = value;
                    this.OnPropertyChanged("GroupID");
                }
            }
        }
        /// <summary>
        /// There are no comments for GroupName in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupName {
            get {
                return _GroupName;
            }
            set {
                if ((_GroupName != value)) {
                    _GroupName = value;
                    this.OnPropertyChanged("GroupName");
                }
            }
        }
        /// <summary>
        /// There are no comments for GroupDescription in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupDescription {
            get {
                return _GroupDescription;
            }
            set {
                if ((_GroupDescription != value)) {
                    _GroupDescription = value;
                    this.OnPropertyChanged("GroupDescription");
                }
            }
        }
        /// <summary>
        /// There are no comments for AdContainer in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdContainer {
            get {
                return _AdContainer;
            }
            set {
                if ((_AdContainer != value)) {
                    _AdContainer = value;
                    this.OnPropertyChanged("AdContainer");
                }
            }
        }
        /// <summary>
        /// There are no comments for AdministratorEmail in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdministratorEmail {
            get {
                return _AdministratorEmail;
            }
            set {
                if ((_AdministratorEmail != value)) {
                    _AdministratorEmail = value;
                    this.OnPropertyChanged("AdministratorEmail");
                }
            }
        }
        /// <summary>
        /// There are no comments for IsTestGroup in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<bool> IsTestGroup {
            get {
                return _IsTestGroup;
            }
            set {
                // Three states: a move from null to false counts as a change and raises the event.
                if ((_IsTestGroup != value)) {
                    _IsTestGroup = value;
                    this.OnPropertyChanged("IsTestGroup");
                }
            }
        }
        /// <summary>
        /// There are no comments for Flags in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> Flags {
            get {
                return _Flags;
            }
            set {
                if ((_Flags != value)) {
                    _Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }
        /// <summary>
        /// There are no comments for Text1 in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text1 {
            get {
                return _Text1;
            }
            set {
                if ((_Text1 != value)) {
                    _Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }
        /// <summary>
        /// There are no comments for Text2 in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text2 {
            get {
                return _Text2;
            }
            set {
                if ((_Text2 != value)) {
                    _Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }
        /// <summary>
        /// There are no comments for GroupType in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<byte> GroupType {
            get {
                return _GroupType;
            }
            set {
                if ((_GroupType != value)) {
                    _GroupType = value;
                    this.OnPropertyChanged("GroupType");
                }
            }
        }
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for HostReservations in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostReservation> HostReservations {
            get {
                return _HostReservations;
            }
            set {
                if ((value != null)) {
                    _HostReservations = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for Requests in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<Request> Requests {
            get {
                return _Requests;
            }
            set {
                if ((value != null)) {
                    _Requests = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for VirtualMachineTemplates in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<VirtualMachineTemplate> VirtualMachineTemplates {
            get {
                return _VirtualMachineTemplates;
            }
            set {
                if ((value != null)) {
                    _VirtualMachineTemplates = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for HostNamePrefix in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public HostNamePrefix HostNamePrefix {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for Users in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<User> Users {
            get {
                return _Users;
            }
            set {
                if ((value != null)) {
                    _Users = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for ProvisioningGroupProperties in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<ProvisioningGroupProperty> ProvisioningGroupProperties {
            get {
                return _ProvisioningGroupProperties;
            }
            set {
                if ((value != null)) {
                    _ProvisioningGroupProperties = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for UserLogs in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<UserLog> UserLogs {
            get {
                return _UserLogs;
            }
            set {
                if ((value != null)) {
                    _UserLogs = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for ApprovalInstanceItems in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<ApprovalInstanceItem> ApprovalInstanceItems {
            get {
                return _ApprovalInstanceItems;
            }
            set {
                if ((value != null)) {
                    _ApprovalInstanceItems = value;
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}

namespace WellaNor.ManagementModel {
    /// <summary>
    /// There are no comments for VMPerformance in the schema.
    /// </summary>
    /// <KeyProperties>
    /// VirtualMachineID
    /// </KeyProperties>
    [global::System.Serializable]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("VirtualMachineID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class VMPerformance : global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// The averages are nullable, so a missing reading is null rather than zero.
        /// </summary>
        private global::System.Nullable<decimal> _CpuUsageAverage;
        private global::System.Nullable<decimal> _MemUsageAverage;
        private global::System.Nullable<decimal> _NetUsageAverage;
        private global::System.Nullable<decimal> _DiskUsageAverage;
        /// <summary>
        /// LastCollectedTime and PerfTimeStamp are separate nullable values, and either may be null
        /// while the other is set.
        /// </summary>
        private global::System.Nullable<System.DateTime> _LastCollectedTime;
        /// <summary>
        /// This is the key, so a client context can hold at most one performance record for each
        /// virtual machine.
        /// </summary>
        private global::System.Guid _VirtualMachineID;
        private global::System.Nullable<System.DateTime> _PerfTimeStamp;
        #region Primitive Properties
        /// <summary>
        /// There are no comments for CpuUsageAverage in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<decimal> CpuUsageAverage {
            get {
                return _CpuUsageAverage;
            }
            set {
                // Decimal equality ignores scale, so setting 1.00 while 1.0 is held counts as no
                // change. No event is raised and the old 1.0 is kept.
                if ((_CpuUsageAverage != value)) {
                    _CpuUsageAverage = value;
                    this.OnPropertyChanged("CpuUsageAverage");
                }
            }
        }
        /// <summary>
        /// There are no comments for MemUsageAverage in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<decimal> MemUsageAverage {
            get {
                return _MemUsageAverage;
            }
            set {
                if ((_MemUsageAverage != value)) {
                    _MemUsageAverage = value;
                    this.OnPropertyChanged("MemUsageAverage");
                }
            }
        }
        /// <summary>
        /// There are no comments for NetUsageAverage in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<decimal> NetUsageAverage {
            get {
                return _NetUsageAverage;
            }
            set {
                if ((_NetUsageAverage != value)) {
                    _NetUsageAverage = value;
                    this.OnPropertyChanged("NetUsageAverage");
                }
            }
        }
        /// <summary>
        /// There are no comments for DiskUsageAverage in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<decimal> DiskUsageAverage {
            get {
                return _DiskUsageAverage;
            }
            set {
                if ((_DiskUsageAverage != value)) {
                    _DiskUsageAverage = value;
                    this.OnPropertyChanged("DiskUsageAverage");
                }
            }
        }
        /// <summary>
        /// There are no comments for LastCollectedTime in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<System.DateTime> LastCollectedTime {
            get {
                return _LastCollectedTime;
            }
            set {
                if ((_LastCollectedTime != value)) {
                    _LastCollectedTime = value;
                    this.OnPropertyChanged("LastCollectedTime");
                }
            }
        }
        /// <summary>
        /// There are no comments for VirtualMachineID in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid VirtualMachineID {
            get {
                return _VirtualMachineID;
            }
            set {
                if ((_VirtualMachineID != value)) {
                    _VirtualMachineID = value;
                    this.OnPropertyChanged("VirtualMachineID");
                }
            }
        }
        /// <summary>
        /// There are no comments for PerfTimeStamp in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<System.DateTime> PerfTimeStamp {
            get {
                return _PerfTimeStamp;
            }
            set {
                if ((_PerfTimeStamp != value)) {
                    _PerfTimeStamp = value;
                    this.OnPropertyChanged("PerfTimeStamp");
                }
            }
        }
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for VirtualMachine in the schema.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachine VirtualMachine {
            get;
            set;
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
