/*
 * Three serializable entity classes hold workflow history results, DEM records and workflow
 * history arguments, each keyed by its int Id and linked to related entities through navigation
 * properties and collections. Scalar setters store a value and raise PropertyChanged only when it
 * differs, using != for int, bool and string members and Nullable Equals for nullable ones.
 * Collection setters ignore null, and navigation auto-properties raise nothing. Each class has its
 * own lock-free subscription logic for PropertyChanged and its own OnPropertyChanged helper, and
 * no state is shared between instances or classes.
 */
#pragma warning disable 1591

namespace WellaNor.Repository.RepositoryModel {
    
    
    /// <summary>
    /// IsReference=true makes DataContractSerializer write a shared object once and refer back to
    /// it afterwards. Several results or arguments that point at the same WorkflowHistoryInstance
    /// therefore keep pointing at one object after a round trip, instead of at separate copies.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [global::System.Serializable()]
    public class WorkflowHistoryResult : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Subscriber list for this result, null until the first handler is added. It is read
        /// directly by OnPropertyChanged and swapped as a whole by the add and remove accessors.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private int _Id;

        private System.Nullable<int> _DEMId;

        private string _DEMName;

        private System.Nullable<System.DateTime> _ClaimedDatetime;

        private System.Nullable<System.DateTime> _CompletedDatetime;

        private System.Nullable<short> _ResultCode;

        private string _ResultText;

        private System.Nullable<int> _TrackingLogItemId;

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
        public System.Nullable<int> DEMId {
            get {
                return this._DEMId;
            }
            set {
                // Nullable<int>.Equals treats two nulls as equal and a null against a value as
                // unequal. Going from null to 5 raises DEMId, going from 5 back to null raises it
                // again, and setting null twice raises it once.
                if ((this._DEMId.Equals(value) != true)) {
                    this._DEMId = value;
                    this.OnPropertyChanged("DEMId");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DEMName {
            get {
                return this._DEMName;
            }
            set {
                if ((this._DEMName != value)) {
                    this._DEMName = value;
                    this.OnPropertyChanged("DEMName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ClaimedDatetime {
            get {
                return this._ClaimedDatetime;
            }
            set {
                // DateTime equality compares ticks only and ignores Kind. Assigning the same
                // instant with a different Kind counts as no change and raises no event.
                if ((this._ClaimedDatetime.Equals(value) != true)) {
                    this._ClaimedDatetime = value;
                    this.OnPropertyChanged("ClaimedDatetime");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> CompletedDatetime {
            get {
                return this._CompletedDatetime;
            }
            set {
                // Same nullable comparison as ClaimedDatetime. The two times are stored
                // independently, and no check here ties the completed time to the claimed one.
                if ((this._CompletedDatetime.Equals(value) != true)) {
                    this._CompletedDatetime = value;
                    this.OnPropertyChanged("CompletedDatetime");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<short> ResultCode {
            get {
                return this._ResultCode;
            }
            set {
                // Null and 0 are separate values here. Changing from null to 0 raises ResultCode,
                // while assigning 0 over 0 raises nothing.
                if ((this._ResultCode.Equals(value) != true)) {
                    this._ResultCode = value;
                    this.OnPropertyChanged("ResultCode");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ResultText {
            get {
                return this._ResultText;
            }
            set {
                // Ordinal string inequality, so only a change in the text's characters, or a
                // change to or from null, raises ResultText.
                if ((this._ResultText != value)) {
                    this._ResultText = value;
                    this.OnPropertyChanged("ResultText");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> TrackingLogItemId {
            get {
                return this._TrackingLogItemId;
            }
            set {
                // A nullable int compared with Equals, so assigning null over null stays silent.
                if ((this._TrackingLogItemId.Equals(value) != true)) {
                    this._TrackingLogItemId = value;
                    this.OnPropertyChanged("TrackingLogItemId");
                }
            }
        }

        /// <summary>
        /// The collection starts empty so instances can be added through the getter at once. A null
        /// assignment is ignored, and swapping in another collection raises no PropertyChanged.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<WorkflowInstance> _WorkflowInstances = new global::System.Collections.ObjectModel.Collection<WorkflowInstance>();
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<WorkflowInstance> WorkflowInstances {
            get {
                return this._WorkflowInstances;
            }
            set {
                if ((value != null)) {
                    this._WorkflowInstances = value;
                }
            }
        }
        
        /// <summary>
        /// This is an auto-property without notification, unlike the scalar members. It forms one
        /// end of a link that IsReference keeps as a single shared object when serialized.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowHistoryInstance WorkflowHistoryInstance { get; set; }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                // The snapshot-combine-exchange loop repeats until CompareExchange confirms the
                // field still held the snapshot. For example, if two threads subscribe at once,
                // the loser sees a changed field, rebuilds from it, and both handlers end up in
                // the list.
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
                // The same retry loop as add, with Delegate.Remove in place of Combine. Removing a
                // handler that is not subscribed installs an equal list and ends after one pass.
                do {
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Reading the field once into a local keeps the null check and the call on the same
        /// delegate even if another thread unsubscribes in between. Handlers run synchronously on
        /// the thread that called the setter.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// IsReference=true lets a DEM shared by several related objects be serialized once and
    /// referred to afterwards. DataServiceKey marks Id as the key.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [global::System.Serializable()]
    public class DEM : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        private global::System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private int _Id;

        private string _FriendlyName;

        private string _InstanceName;

        private string _Description;

        private System.Nullable<System.DateTime> _LastPing;

        /// <summary>
        /// Plain bool fields that start false on a fresh object, as does _IsOrchestrator below.
        /// </summary>
        private bool _IsOnline;

        private string _HostName;

        private System.Nullable<System.Guid> _SessionId;

        private System.Nullable<System.DateTime> _LastCompletedWorkflowDatetime;

        private bool _IsOrchestrator;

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
        public string FriendlyName {
            get {
                return this._FriendlyName;
            }
            set {
                if ((this._FriendlyName != value)) {
                    this._FriendlyName = value;
                    this.OnPropertyChanged("FriendlyName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string InstanceName {
            get {
                return this._InstanceName;
            }
            set {
                if ((this._InstanceName != value)) {
                    this._InstanceName = value;
                    this.OnPropertyChanged("InstanceName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this._Description;
            }
            set {
                if ((this._Description != value)) {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastPing {
            get {
                return this._LastPing;
            }
            set {
                // Nullable DateTime Equals compares ticks and ignores Kind, and treats two nulls
                // as equal. Clearing a set LastPing to null raises the event, and setting the same
                // instant again does not.
                if ((this._LastPing.Equals(value) != true)) {
                    this._LastPing = value;
                    this.OnPropertyChanged("LastPing");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOnline {
            get {
                return this._IsOnline;
            }
            set {
                // Because a new object already holds false, assigning false first raises nothing.
                // Only a true-to-false or false-to-true switch raises IsOnline.
                if ((this._IsOnline != value)) {
                    this._IsOnline = value;
                    this.OnPropertyChanged("IsOnline");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostName {
            get {
                return this._HostName;
            }
            set {
                if ((this._HostName != value)) {
                    this._HostName = value;
                    this.OnPropertyChanged("HostName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> SessionId {
            get {
                return this._SessionId;
            }
            set {
                // A null session id and any Guid value differ, so clearing a set id raises
                // SessionId. Assigning an equal Guid, even from a separate variable, raises
                // nothing, since Guid compares by value.
                if ((this._SessionId.Equals(value) != true)) {
                    this._SessionId = value;
                    this.OnPropertyChanged("SessionId");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastCompletedWorkflowDatetime {
            get {
                return this._LastCompletedWorkflowDatetime;
            }
            set {
                if ((this._LastCompletedWorkflowDatetime.Equals(value) != true)) {
                    this._LastCompletedWorkflowDatetime = value;
                    this.OnPropertyChanged("LastCompletedWorkflowDatetime");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOrchestrator {
            get {
                return this._IsOrchestrator;
            }
            set {
                // Same bool rule as IsOnline. The flag is stored on its own, and nothing in this
                // class relates it to the DEMActiveOrchestrators collection.
                if ((this._IsOrchestrator != value)) {
                    this._IsOrchestrator = value;
                    this.OnPropertyChanged("IsOrchestrator");
                }
            }
        }

        /// <summary>
        /// All three DEM collections start empty rather than null, so callers can add to them
        /// through the getters without a prior assignment.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<Skill> _Skills = new global::System.Collections.ObjectModel.Collection<Skill>();
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<Skill> Skills {
            get {
                return this._Skills;
            }
            set {
                // A null assignment leaves the current list in place. A non-null one replaces it
                // silently, with no PropertyChanged for Skills.
                if ((value != null)) {
                    this._Skills = value;
                }
            }
        }
        
        private global::System.Collections.ObjectModel.Collection<WorkflowInstance> _WorkflowInstances = new global::System.Collections.ObjectModel.Collection<WorkflowInstance>();
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<WorkflowInstance> WorkflowInstances {
            get {
                return this._WorkflowInstances;
            }
            set {
                // The same null guard as Skills. This list is separate from
                // WorkflowHistoryResult.WorkflowInstances, and nothing here links the two.
                if ((value != null)) {
                    this._WorkflowInstances = value;
                }
            }
        }
        
        private global::System.Collections.ObjectModel.Collection<DEMActiveOrchestrator> _DEMActiveOrchestrators = new global::System.Collections.ObjectModel.Collection<DEMActiveOrchestrator>();
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<DEMActiveOrchestrator> DEMActiveOrchestrators {
            get {
                return this._DEMActiveOrchestrators;
            }
            set {
                // Also null-guarded and silent on replacement, like the two collections above.
                if ((value != null)) {
                    this._DEMActiveOrchestrators = value;
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                // Lock-free subscribe: retry until the combined delegate is installed over the
                // exact snapshot it was built from. This keeps concurrent subscribers from
                // overwriting each other without taking a lock.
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
                // Lock-free unsubscribe following the same pattern. Delegate.Remove drops only the
                // last matching occurrence, so a handler added twice must be removed twice.
                do {
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// The local copy guards against the field turning null between the check and the call. A
        /// handler that throws stops the remaining handlers and propagates out of the setter that
        /// triggered it.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// IsReference=true lets many arguments that share one WorkflowHistoryInstance serialize that
    /// instance once. DataServiceKey marks Id as the key.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [global::System.Serializable()]
    public class WorkflowHistoryArgument : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        private global::System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private int _Id;

        private string _Name;

        private string _Value;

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
        public string Name {
            get {
                return this._Name;
            }
            set {
                // Ordinal comparison: "Name" and "name" differ and raise the event, while an equal
                // string raises nothing.
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this._Value;
            }
            set {
                // The value is kept as a string with no parsing or validation in this class.
                if ((this._Value != value)) {
                    this._Value = value;
                    this.OnPropertyChanged("Value");
                }
            }
        }
        
        /// <summary>
        /// Auto-property link to the owning history instance, set with no change check or
        /// notification.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowHistoryInstance WorkflowHistoryInstance { get; set; }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                // Subscription uses the same compare-and-swap retry as the other classes.
                // CompareExchange returns the field's prior value, and the loop ends only when
                // that value matches the snapshot.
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
                // Unsubscribe loop; if the handler was the only one, Delegate.Remove yields null
                // and the field returns to its unsubscribed state.
                do {
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Raises PropertyChanged synchronously with this object as sender and the given name. With
        /// no subscribers, the call does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

#pragma warning restore 1591
