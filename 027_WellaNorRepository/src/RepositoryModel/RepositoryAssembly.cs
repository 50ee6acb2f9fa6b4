/*
 * Two serializable entity classes describe a stored assembly and the CLR types listed for it.
 * RepositoryAssembly holds a file name, a fully qualified name, raw byte content and a collection
 * of ClrType objects; each ClrType points back to its Assembly and carries its own Models
 * collection. Scalar setters raise PropertyChanged only on a real change, with Content compared by
 * reference rather than by bytes. Subscriptions to PropertyChanged go through a compare-and-swap
 * loop, so concurrent add and remove calls do not lose handlers.
 */
#pragma warning disable 1591

namespace WellaNor.Repository.RepositoryModel {
    
    
    /// <summary>
    /// IsReference=true lets ClrType.Assembly and RepositoryAssembly.ClrTypes point at each other
    /// during DataContractSerializer serialization. Without it the serializer would reject the
    /// cycle. DataServiceKey marks Id as the key.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [global::System.Serializable()]
    public class RepositoryAssembly : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        private global::System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private int _Id;

        private string _FullyQualifiedName;

        private string _FileName;

        /// <summary>
        /// Byte content of the assembly. The getter returns this very array, so writes through the
        /// returned reference change the object's content without any notification.
        /// </summary>
        private byte[] _Content;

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
        public string FullyQualifiedName {
            get {
                return this._FullyQualifiedName;
            }
            set {
                // Ordinal string comparison, so a change of case alone counts as a change and
                // raises FullyQualifiedName.
                if ((this._FullyQualifiedName != value)) {
                    this._FullyQualifiedName = value;
                    this.OnPropertyChanged("FullyQualifiedName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName {
            get {
                return this._FileName;
            }
            set {
                if ((this._FileName != value)) {
                    this._FileName = value;
                    this.OnPropertyChanged("FileName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Content {
            get {
                return this._Content;
            }
            set {
                // ReferenceEquals decides here, not the bytes. Assigning a new array with
                // identical bytes raises Content, while writing into the current array and
                // assigning it back raises nothing.
                if ((object.ReferenceEquals(this._Content, value) != true)) {
                    this._Content = value;
                    this.OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// The collection starts empty so types can be added through the getter straight away. A
        /// null assignment below is ignored, and replacement raises no event.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<ClrType> _ClrTypes = new global::System.Collections.ObjectModel.Collection<ClrType>();
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<ClrType> ClrTypes {
            get {
                return this._ClrTypes;
            }
            set {
                if ((value != null)) {
                    this._ClrTypes = value;
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    // The compare-and-swap loop retries until the combined delegate is installed
                    // over the exact snapshot it was built from, so a subscriber added
                    // concurrently on another thread is not lost.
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
                    // Same loop with Delegate.Remove. Removing an absent handler leaves an equal
                    // list, so CompareExchange succeeds and the loop ends after one pass.
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        private void OnPropertyChanged(string propertyName) {
            // A single read of the field means a concurrent unsubscribe cannot turn the checked
            // delegate into null before the call.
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
    public class ClrType : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Subscriber list for this type, independent of the owning assembly's list. A change on a
        /// ClrType does not notify the assembly's listeners.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private int _Id;

        private string _TypeName;

        private string _Namespace;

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
        public string TypeName {
            get {
                return this._TypeName;
            }
            set {
                // Ordinal comparison; the type name and Namespace below are stored separately, and
                // nothing here combines them into a full name.
                if ((this._TypeName != value)) {
                    this._TypeName = value;
                    this.OnPropertyChanged("TypeName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Namespace {
            get {
                return this._Namespace;
            }
            set {
                if ((this._Namespace != value)) {
                    this._Namespace = value;
                    this.OnPropertyChanged("Namespace");
                }
            }
        }
        
        /// <summary>
        /// Back pointer to the owning assembly, set without notification. Adding a ClrType to
        /// RepositoryAssembly.ClrTypes does not set this, so both sides must be assigned by the
        /// caller.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public RepositoryAssembly Assembly { get; set; }

        /// <summary>
        /// Starts empty and is guarded against null in the setter, so the Models getter returns a
        /// collection unless deserialization has left the field unset.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<Model> _Models = new global::System.Collections.ObjectModel.Collection<Model>();
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<Model> Models {
            get {
                return this._Models;
            }
            set {
                if ((value != null)) {
                    this._Models = value;
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    // Lock-free subscribe: CompareExchange installs the new delegate only if the
                    // field still holds the snapshot, and the loop retries from the returned value
                    // otherwise.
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
                    // Lock-free unsubscribe by the same pattern; removing the last handler leaves
                    // the field null.
                    handler2 = handler;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    handler = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        private void OnPropertyChanged(string propertyName) {
            // The handler is copied to a local before the null check, so a concurrent unsubscribe
            // cannot lead to a call through null. Handlers run synchronously inside the setter
            // that changed the value.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

#pragma warning restore 1591
