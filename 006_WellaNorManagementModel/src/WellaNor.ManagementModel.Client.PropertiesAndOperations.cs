namespace WellaNor.ManagementModel {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class GlobalProfileProperty : CustomProperty, System.ComponentModel.INotifyPropertyChanged {
        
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
        public override string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((this._PropertyName != value)) {
                    this._PropertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((this._PropertyValue != value)) {
                    this._PropertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((this._IsHidden != value)) {
                    this._IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((this._IsRuntime != value)) {
                    this._IsRuntime = value;
                    OnPropertyChanged("IsRuntime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((this._IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public GlobalProfile GlobalProfile {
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
    public class HostProperty : CustomProperty, System.ComponentModel.INotifyPropertyChanged {
        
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
        public override string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((this._PropertyName != value)) {
                    this._PropertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((this._PropertyValue != value)) {
                    this._PropertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((this._IsHidden != value)) {
                    this._IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((this._IsRuntime != value)) {
                    this._IsRuntime = value;
                    OnPropertyChanged("IsRuntime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((this._IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Host Host {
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
    public class HostReservationProperty : CustomProperty, System.ComponentModel.INotifyPropertyChanged {
        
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
        public override string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((this._PropertyName != value)) {
                    this._PropertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((this._PropertyValue != value)) {
                    this._PropertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((this._IsHidden != value)) {
                    this._IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((this._IsRuntime != value)) {
                    this._IsRuntime = value;
                    OnPropertyChanged("IsRuntime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((this._IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public HostReservation HostReservation {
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
    public class ProvisioningGroupProperty : CustomProperty, System.ComponentModel.INotifyPropertyChanged {
        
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
        public override string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((this._PropertyName != value)) {
                    this._PropertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((this._PropertyValue != value)) {
                    this._PropertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((this._IsHidden != value)) {
                    this._IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((this._IsRuntime != value)) {
                    this._IsRuntime = value;
                    OnPropertyChanged("IsRuntime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((this._IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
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
    
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [System.SerializableAttribute()]
    public class RequestProperty : System.ComponentModel.INotifyPropertyChanged {
        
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
                    OnPropertyChanged("PropertyName");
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
                    OnPropertyChanged("PropertyValue");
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
                    OnPropertyChanged("IsHidden");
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
                    OnPropertyChanged("IsRuntime");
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
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Request Request {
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
    public class VirtualMachineTemplateProperty : CustomProperty, System.ComponentModel.INotifyPropertyChanged {
        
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
        public override string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((this._PropertyName != value)) {
                    this._PropertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((this._PropertyValue != value)) {
                    this._PropertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((this._IsHidden != value)) {
                    this._IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((this._IsRuntime != value)) {
                    this._IsRuntime = value;
                    OnPropertyChanged("IsRuntime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public override bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((this._IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachineTemplate VirtualMachineTemplate {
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
    public class MachineOperation : System.ComponentModel.INotifyPropertyChanged {
        
        private System.Guid _Id;
        
        private string _Name;
        
        private string _DefaultDisplayName;
        
        private string _IconUri;
        
        private string _TaskName;
        
        private int _MenuOrder;
        
        private string _UriTemplate;
        
        private string _DisplayStates;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Id {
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
                    OnPropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultDisplayName {
            get {
                return this._DefaultDisplayName;
            }
            set {
                if ((this._DefaultDisplayName != value)) {
                    this._DefaultDisplayName = value;
                    OnPropertyChanged("DefaultDisplayName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IconUri {
            get {
                return this._IconUri;
            }
            set {
                if ((this._IconUri != value)) {
                    this._IconUri = value;
                    OnPropertyChanged("IconUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TaskName {
            get {
                return this._TaskName;
            }
            set {
                if ((this._TaskName != value)) {
                    this._TaskName = value;
                    OnPropertyChanged("TaskName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MenuOrder {
            get {
                return this._MenuOrder;
            }
            set {
                if ((this._MenuOrder != value)) {
                    this._MenuOrder = value;
                    OnPropertyChanged("MenuOrder");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UriTemplate {
            get {
                return this._UriTemplate;
            }
            set {
                if ((this._UriTemplate != value)) {
                    this._UriTemplate = value;
                    OnPropertyChanged("UriTemplate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DisplayStates {
            get {
                return this._DisplayStates;
            }
            set {
                if ((this._DisplayStates != value)) {
                    this._DisplayStates = value;
                    OnPropertyChanged("DisplayStates");
                }
            }
        }

        private System.Collections.ObjectModel.Collection<VirtualMachineTemplate> _VirtualMachineTemplates = new System.Collections.ObjectModel.Collection<VirtualMachineTemplate>();

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<VirtualMachineTemplate> VirtualMachineTemplates {
            get {
                return this._VirtualMachineTemplates;
            }
            set {
                if ((value != null)) {
                    this._VirtualMachineTemplates = value;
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
    public class WorkflowOperationArgument : System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private string _Value;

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
                    OnPropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this._Value;
            }
            set {
                if ((this._Value != value)) {
                    this._Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowOperation WorkflowOperation {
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
}
