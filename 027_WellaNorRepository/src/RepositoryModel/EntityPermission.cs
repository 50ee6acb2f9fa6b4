#pragma warning disable 1591

namespace WellaNor.Repository.RepositoryModel {
    
    
    /// <summary>
    /// IsReference=true makes DataContractSerializer write each object once and refer back to it by
    /// id afterwards. That lets the filter's EntityPermission back pointer and the permission's
    /// filter collection form a cycle without the serializer rejecting it. DataServiceKey names Id
    /// as the entity key.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [global::System.Serializable()]
    public class EntityPermissionFilter : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Holds the current subscriber list, or null while nobody is subscribed. Delegates are
        /// immutable, so add and remove swap in a whole new delegate rather than changing this one.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private int _Id;

        private string _Expression;

        private string _PropertyName;

        private string _Value;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                // This is a plain int comparison, so assigning the current value raises no event;
                // on a fresh object that value is 0.
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Expression {
            get {
                return this._Expression;
            }
            set {
                // String != compares contents ordinally. Assigning a different string instance
                // with the same characters raises no event, while a change of case, such as "a" to
                // "A", does.
                if ((this._Expression != value)) {
                    this._Expression = value;
                    this.OnPropertyChanged("Expression");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this._Value;
            }
            set {
                if ((this._Value != value)) {
                    this._Value = value;
                    this.OnPropertyChanged("Value");
                }
            }
        }
        
        /// <summary>
        /// This is an auto-property with no change check, so reassigning the parent permission
        /// raises no PropertyChanged. It is the other end of
        /// EntityPermission.EntityPermissionFilters, and nothing here keeps the two sides in step.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public EntityPermission EntityPermission { get; set; }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                // The compare-and-swap loop takes a snapshot, builds the combined delegate from
                // it, and installs it only if the field still holds the snapshot. CompareExchange
                // returns what the field held, so if another thread changed it in between, the
                // loop retries from that newer value instead of dropping the other subscriber.
                do {
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Combine(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    // Delegate.Remove takes out the last matching occurrence of the handler.
                    // Removing a handler that was never added leaves the list as it was, and
                    // removing the only one leaves null.
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        private void OnPropertyChanged(string propertyName) {
            // Copying the field to a local first makes the null check and the call use the same
            // delegate. An unsubscribe on another thread between the two therefore cannot lead to
            // a call through null.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [global::System.Serializable()]
    public class EntityPermission : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        private global::System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private int _Id;

        private string _PermissionType;

        private string _TaskName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PermissionType {
            get {
                return this._PermissionType;
            }
            set {
                if ((this._PermissionType != value)) {
                    this._PermissionType = value;
                    this.OnPropertyChanged("PermissionType");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TaskName {
            get {
                return this._TaskName;
            }
            set {
                if ((this._TaskName != value)) {
                    this._TaskName = value;
                    this.OnPropertyChanged("TaskName");
                }
            }
        }
        
        /// <summary>
        /// Reference to the owning entity, set with no change check or notification, unlike the Id
        /// and string properties above it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public RepositoryEntity Entity { get; set; }

        /// <summary>
        /// The collection starts empty rather than null, so filters can be added through the getter
        /// straight away.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<EntityPermissionFilter> _EntityPermissionFilters = new global::System.Collections.ObjectModel.Collection<EntityPermissionFilter>();
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<EntityPermissionFilter> EntityPermissionFilters {
            get {
                return this._EntityPermissionFilters;
            }
            set {
                // A null assignment is ignored and the current collection is kept. Replacing the
                // collection with another one raises no PropertyChanged.
                if ((value != null)) {
                    this._EntityPermissionFilters = value;
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Combine(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        private void OnPropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

#pragma warning restore 1591
