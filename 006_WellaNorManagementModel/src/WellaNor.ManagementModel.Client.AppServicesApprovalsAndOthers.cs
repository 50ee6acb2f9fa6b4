namespace WellaNor.ManagementModel {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class AppServiceComponent : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachine VirtualMachine {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppServiceComponentTemplate AppServiceComponentTemplate {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachine AppServiceVirtualMachine {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class AppServiceComponentTemplate : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private int _MinimumInstances;
        
        private global::System.Nullable<int> _MaximumInstances;
        
        private int _StartupOrder;
        
        private int _ShutdownOrder;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MinimumInstances {
            get {
                return this._MinimumInstances;
            }
            set {
                if ((this._MinimumInstances != value)) {
                    this._MinimumInstances = value;
                    this.OnPropertyChanged("MinimumInstances");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> MaximumInstances {
            get {
                return this._MaximumInstances;
            }
            set {
                if ((this._MaximumInstances != value)) {
                    this._MaximumInstances = value;
                    this.OnPropertyChanged("MaximumInstances");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int StartupOrder {
            get {
                return this._StartupOrder;
            }
            set {
                if ((this._StartupOrder != value)) {
                    this._StartupOrder = value;
                    this.OnPropertyChanged("StartupOrder");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ShutdownOrder {
            get {
                return this._ShutdownOrder;
            }
            set {
                if ((this._ShutdownOrder != value)) {
                    this._ShutdownOrder = value;
                    this.OnPropertyChanged("ShutdownOrder");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachineTemplate VirtualMachineTemplate {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppServiceTemplate AppServiceTemplate {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class AppServiceTemplate : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private System.Collections.ObjectModel.Collection<AppServiceComponentTemplate> _AppServiceComponentTemplates = new System.Collections.ObjectModel.Collection<AppServiceComponentTemplate>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachineTemplate VirtualMachineTemplate {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<AppServiceComponentTemplate> AppServiceComponentTemplates {
            get {
                return this._AppServiceComponentTemplates;
            }
            set {
                if ((value != null)) {
                    this._AppServiceComponentTemplates = value;
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class ApprovalInstance : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _SummaryText;
        
        private byte _ApprovalResult;
        
        private global::System.Nullable<global::System.DateTime> _CompletedDatetime;
        
        private System.Collections.ObjectModel.Collection<ApprovalInstanceItem> _ApprovalInstanceItems = new System.Collections.ObjectModel.Collection<ApprovalInstanceItem>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SummaryText {
            get {
                return this._SummaryText;
            }
            set {
                if ((this._SummaryText != value)) {
                    this._SummaryText = value;
                    this.OnPropertyChanged("SummaryText");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte ApprovalResult {
            get {
                return this._ApprovalResult;
            }
            set {
                if ((this._ApprovalResult != value)) {
                    this._ApprovalResult = value;
                    this.OnPropertyChanged("ApprovalResult");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> CompletedDatetime {
            get {
                return this._CompletedDatetime;
            }
            set {
                if ((this._CompletedDatetime != value)) {
                    this._CompletedDatetime = value;
                    this.OnPropertyChanged("CompletedDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ApprovalDefinition ApprovalDefinition {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public User TriggeringUser {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public StateOperation StateOperation {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<ApprovalInstanceItem> ApprovalInstanceItems {
            get {
                return this._ApprovalInstanceItems;
            }
            set {
                if ((value != null)) {
                    this._ApprovalInstanceItems = value;
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class ApprovalInstanceItem : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private byte _ApprovalState;
        
        private int _Priority;
        
        private string _RespondedBy;
        
        private string _ResponseComments;
        
        private global::System.Nullable<global::System.DateTime> _RespondedDatetime;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte ApprovalState {
            get {
                return this._ApprovalState;
            }
            set {
                if ((this._ApprovalState != value)) {
                    this._ApprovalState = value;
                    this.OnPropertyChanged("ApprovalState");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Priority {
            get {
                return this._Priority;
            }
            set {
                if ((this._Priority != value)) {
                    this._Priority = value;
                    this.OnPropertyChanged("Priority");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RespondedBy {
            get {
                return this._RespondedBy;
            }
            set {
                if ((this._RespondedBy != value)) {
                    this._RespondedBy = value;
                    this.OnPropertyChanged("RespondedBy");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ResponseComments {
            get {
                return this._ResponseComments;
            }
            set {
                if ((this._ResponseComments != value)) {
                    this._ResponseComments = value;
                    this.OnPropertyChanged("ResponseComments");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> RespondedDatetime {
            get {
                return this._RespondedDatetime;
            }
            set {
                if ((this._RespondedDatetime != value)) {
                    this._RespondedDatetime = value;
                    this.OnPropertyChanged("RespondedDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ApprovalInstance ApprovalInstance {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProvisioningGroup ProvisioningGroup {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("DisplayIconId")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class DisplayIcon : System.ComponentModel.INotifyPropertyChanged {
        
        private global::System.Guid _DisplayIconId;
        
        private byte[] _Content;
        
        /// <summary>
        /// The icon a template without one of its own is shown with.
        /// </summary>
        public static readonly System.Guid DefaultIconId = new System.Guid("00000000-0000-0000-0000-000000000001");
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid DisplayIconId {
            get {
                return this._DisplayIconId;
            }
            set {
                if ((this._DisplayIconId != value)) {
                    this._DisplayIconId = value;
                    this.OnPropertyChanged("DisplayIconId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Content {
            get {
                return this._Content;
            }
            set {
                if ((this._Content != value)) {
                    this._Content = value;
                    this.OnPropertyChanged("Content");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class EndpointUsageHistory : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("HostID")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class HostExt : System.ComponentModel.INotifyPropertyChanged {
        
        private global::System.Guid _HostID;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid HostID {
            get {
                return this._HostID;
            }
            set {
                if ((this._HostID != value)) {
                    this._HostID = value;
                    this.OnPropertyChanged("HostID");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class HostToIso : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class Iso : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class LicenseKey : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _SerialNumber;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SerialNumber {
            get {
                return this._SerialNumber;
            }
            set {
                if ((this._SerialNumber != value)) {
                    this._SerialNumber = value;
                    this.OnPropertyChanged("SerialNumber");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("VirtualMachineID")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class MachineCostView : System.ComponentModel.INotifyPropertyChanged {
        
        private global::System.Guid _VirtualMachineID;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid VirtualMachineID {
            get {
                return this._VirtualMachineID;
            }
            set {
                if ((this._VirtualMachineID != value)) {
                    this._VirtualMachineID = value;
                    this.OnPropertyChanged("VirtualMachineID");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class StateOperationDefinitionProperty : WellaNor.ManagementModel.Common.ICustomProperty, System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _PropertyName;
        
        private string _PropertyValue;
        
        private bool _IsHidden;
        
        private bool _IsRuntime;
        
        private bool _IsEncrypted;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((this._PropertyName != value)) {
                    this._PropertyName = value;
                    this.OnPropertyChanged("PropertyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((this._PropertyValue != value)) {
                    this._PropertyValue = value;
                    this.OnPropertyChanged("PropertyValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((this._IsHidden != value)) {
                    this._IsHidden = value;
                    this.OnPropertyChanged("IsHidden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((this._IsRuntime != value)) {
                    this._IsRuntime = value;
                    this.OnPropertyChanged("IsRuntime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((this._IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    this.OnPropertyChanged("IsEncrypted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public StateOperationDefinition StateOperationDefinition {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class StateOperationProperty : WellaNor.ManagementModel.Common.ICustomProperty, System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _PropertyName;
        
        private string _PropertyValue;
        
        private bool _IsHidden;
        
        private bool _IsRuntime;
        
        private bool _IsEncrypted;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((this._PropertyName != value)) {
                    this._PropertyName = value;
                    this.OnPropertyChanged("PropertyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((this._PropertyValue != value)) {
                    this._PropertyValue = value;
                    this.OnPropertyChanged("PropertyValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((this._IsHidden != value)) {
                    this._IsHidden = value;
                    this.OnPropertyChanged("IsHidden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((this._IsRuntime != value)) {
                    this._IsRuntime = value;
                    this.OnPropertyChanged("IsRuntime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((this._IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    this.OnPropertyChanged("IsEncrypted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public StateOperation StateOperation {
            get;
            set;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class WorkflowMap : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
