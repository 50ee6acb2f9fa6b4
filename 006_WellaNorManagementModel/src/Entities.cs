/*
 * Defines client-side entity classes for host network cards, virtual-machine disks and network
 * links, administrator groups, saved user filters with their exclusions, and workflow state
 * events. Each class keeps primitive values in private fields behind properties. A setter stores a
 * new value and then raises PropertyChanged, but only when the value actually differs. Navigation
 * properties link entities into a graph, either as plain references or as collections that cannot
 * be set to null; neither kind raises a change event, and nothing keeps the two ends of a link in
 * step. Every class has its own copy of the same lock-free subscription code and private
 * OnPropertyChanged helper, and preserves object references under data-contract serialization so
 * shared links survive a round trip.
 */
namespace WellaNor.ManagementModel
{

    #region HostNic

    /// <summary>
    /// Network card on a host, keyed by HostNicID for the data-services client. IsReference=true
    /// makes the data-contract serializer write each instance once and refer back to it by id. That
    /// matters because a VMToNetwork can point back here through its HostNic property while sitting
    /// in this object's VMToNetworks collection, and a cycle like that cannot be serialized without
    /// reference tracking. The key attribute's string must match the property name exactly, so
    /// renaming HostNicID means changing the attribute too.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("HostNicID")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.SerializableAttribute()]
    public class HostNic: global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        /// <summary>
        /// Backing field for the key. Inside the class only the property below touches it, so every
        /// change goes through the equality check and the notification.
        /// </summary>
        private global::System.Guid _HostNicID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid HostNicID
        {
            get
            {
                return this._HostNicID;
            }
            set
            {
                // Guid equality compares the full value, so assigning the key it already holds
                // stores nothing and raises no event; only a different Guid is stored and
                // announced.
                if (this._HostNicID != value)
                {
                    this._HostNicID = value;
                    // The field is updated before the notification, so a handler that reads
                    // HostNicID sees the new value. The string passed must match the property name
                    // for binding code to react.
                    this.OnPropertyChanged("HostNicID");
                }
            }
        }

        private string _HostNicUniqueID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostNicUniqueID
        {
            get
            {
                return this._HostNicUniqueID;
            }
            set
            {
                // String != compares by ordinal value, not by reference. Setting "eth0" over an
                // equal "eth0" built elsewhere raises nothing, while "ETH0" counts as a change.
                if (this._HostNicUniqueID != value)
                {
                    this._HostNicUniqueID = value;
                    this.OnPropertyChanged("HostNicUniqueID");
                }
            }
        }

        private string _HostNicName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HostNicName
        {
            get
            {
                return this._HostNicName;
            }
            set
            {
                if (this._HostNicName != value)
                {
                    this._HostNicName = value;
                    this.OnPropertyChanged("HostNicName");
                }
            }
        }

        private string _NetworkName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string NetworkName
        {
            get
            {
                return this._NetworkName;
            }
            set
            {
                if (this._NetworkName != value)
                {
                    this._NetworkName = value;
                    this.OnPropertyChanged("NetworkName");
                }
            }
        }

        private string _MacID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MacID
        {
            get
            {
                return this._MacID;
            }
            set
            {
                if (this._MacID != value)
                {
                    // MacID here and MacAddress on VMToNetwork are separate strings; nothing in
                    // these classes compares them or keeps them in step.
                    this._MacID = value;
                    this.OnPropertyChanged("MacID");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Reference to the owning host. As an auto-property it raises no PropertyChanged, and
        /// assigning it does not add this card to anything on the Host, so callers must keep both
        /// ends consistent themselves.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Host Host
        {
            get;
            set;
        }

        /// <summary>
        /// Created at construction, so the getter returns a usable, empty collection on a new
        /// object instead of null.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<VMToNetwork> _VMToNetworks = new global::System.Collections.ObjectModel.Collection<VMToNetwork>();

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<VMToNetwork> VMToNetworks
        {
            get
            {
                return _VMToNetworks;
            }
            set
            {
                // A null assignment is ignored and the current collection is kept, so callers can
                // enumerate or Add without a null check. A non-null assignment replaces the whole
                // collection without raising PropertyChanged.
                if (value != null)
                {
                    _VMToNetworks = value;
                }
            }
        }

        /// <summary>
        /// Follows the same non-null pattern as VMToNetworks: it starts empty, and the setter below
        /// drops null.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<HostNicToReservation> _HostNicToReservations = new global::System.Collections.ObjectModel.Collection<HostNicToReservation>();

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<HostNicToReservation> HostNicToReservations
        {
            get
            {
                return _HostNicToReservations;
            }
            set
            {
                if (value != null)
                {
                    _HostNicToReservations = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Single delegate holding every subscriber: a multicast chain when there are several, null
        /// when there are none. It has no DataMember attribute, so data-contract serialization
        /// leaves subscribers out.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// The explicit accessors make subscription a compare-and-swap loop on _PropertyChanged
        /// instead of a lock.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                // Snapshot of the current chain. Delegates are immutable, so the new chain is
                // built from this snapshot without touching the field.
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // Combine returns a new delegate with value appended. If value is null the
                    // snapshot comes back unchanged, and if the snapshot is null the result is
                    // just value.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(initialHandler, value);
                    // The field is replaced only if it still holds the snapshot, and the call
                    // returns whatever was there. Example: threads A and B both read chain X. A
                    // swaps in X+a, gets X back and stops. B's swap fails and returns X+a, so B
                    // loops, rebuilds X+a+b and swaps that in. No subscription is lost.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // Remove takes the last occurrence of value out of the chain. If value is not
                    // subscribed, the same chain comes back and the swap stores it unchanged.
                    // Removing the only subscriber yields null, which OnPropertyChanged treats as
                    // no listeners.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(initialHandler, value);
                    // Same retry rule as in add: a concurrent add or remove between the read and
                    // this swap sends the loop round again with the fresh chain.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the named property. It is called only from setters, after the
        /// field has changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Copy to a local first. If the last subscriber unsubscribes on another thread after
            // the null check, the field becomes null, but this copy still holds the old chain, so
            // the call below cannot hit a null reference. A handler removed at that moment may
            // still receive this one event.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                // Handlers run synchronously on the setter's thread, in subscription order. If one
                // throws, later handlers are skipped and the exception leaves the setter, but the
                // new value is already stored.
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    #endregion

    #region VMDiskHardware

    /// <summary>
    /// Disk attached to a virtual machine, keyed by VMToStorageID, whose name does not follow the
    /// class name; the attribute's key string must keep matching that property. It links one
    /// VirtualMachine to one HostToStorage entry through plain references. Sizes are nullable
    /// longs, so an unknown size stays distinct from zero.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("VMToStorageID")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.SerializableAttribute()]
    public class VMDiskHardware: global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        private global::System.Guid _VMToStorageID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid VMToStorageID
        {
            get
            {
                return this._VMToStorageID;
            }
            set
            {
                if (this._VMToStorageID != value)
                {
                    this._VMToStorageID = value;
                    this.OnPropertyChanged("VMToStorageID");
                }
            }
        }

        /// <summary>
        /// Null means no value was set or supplied. It is not the same as 0, and nothing in this
        /// class treats it as such.
        /// </summary>
        private global::System.Nullable<long> _Capacity;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> Capacity
        {
            get
            {
                return this._Capacity;
            }
            set
            {
                // Lifted != on Nullable<long>: null against null is equal, null against 0 differs,
                // and 5 against 5 is equal. So clearing a size of 0 to null raises a change, and
                // sending the same size again does not.
                if (this._Capacity != value)
                {
                    this._Capacity = value;
                    this.OnPropertyChanged("Capacity");
                }
            }
        }

        private string _DiskName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DiskName
        {
            get
            {
                return this._DiskName;
            }
            set
            {
                if (this._DiskName != value)
                {
                    this._DiskName = value;
                    this.OnPropertyChanged("DiskName");
                }
            }
        }

        /// <summary>
        /// Free-form text slot. This class gives it no meaning and applies no length or format
        /// rule.
        /// </summary>
        private string _Text1;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text1
        {
            get
            {
                return this._Text1;
            }
            set
            {
                if (this._Text1 != value)
                {
                    this._Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }

        private string _Text2;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text2
        {
            get
            {
                return this._Text2;
            }
            set
            {
                if (this._Text2 != value)
                {
                    this._Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }

        /// <summary>
        /// No relation to Capacity is enforced. The setter accepts a value above Capacity, a
        /// negative value, or any value while Capacity is null.
        /// </summary>
        private global::System.Nullable<long> _UsedCapacity;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> UsedCapacity
        {
            get
            {
                return this._UsedCapacity;
            }
            set
            {
                if (this._UsedCapacity != value)
                {
                    this._UsedCapacity = value;
                    this.OnPropertyChanged("UsedCapacity");
                }
            }
        }

        private string _ExternalDiskID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ExternalDiskID
        {
            get
            {
                return this._ExternalDiskID;
            }
            set
            {
                if (this._ExternalDiskID != value)
                {
                    this._ExternalDiskID = value;
                    this.OnPropertyChanged("ExternalDiskID");
                }
            }
        }

        private string _DeviceID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DeviceID
        {
            get
            {
                return this._DeviceID;
            }
            set
            {
                if (this._DeviceID != value)
                {
                    this._DeviceID = value;
                    this.OnPropertyChanged("DeviceID");
                }
            }
        }

        /// <summary>
        /// A new instance starts with false, so setting false on it raises no event because the
        /// change check sees no difference.
        /// </summary>
        private bool _IsFixed;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsFixed
        {
            get
            {
                return this._IsFixed;
            }
            set
            {
                if (this._IsFixed != value)
                {
                    this._IsFixed = value;
                    this.OnPropertyChanged("IsFixed");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Plain references to the storage entry and the owning machine. Neither raises
        /// PropertyChanged, and setting them does not touch any collection on the referenced
        /// objects.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public HostToStorage HostToStorage
        {
            get;
            set;
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachine VirtualMachine
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Subscriber chain for this entity; it works the same way as in HostNic.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // Combine builds a new chain; the field itself changes only through the
                    // CompareExchange below.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(initialHandler, value);
                    // Retries until no other thread has changed the field between the read and the
                    // swap.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // Removing a handler that was never added leaves the chain as it was.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(initialHandler, value);
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same chain, even if another
            // thread unsubscribes in between.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                // Synchronous call; a throwing handler surfaces from the property setter after the
                // value is stored.
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    #endregion

    #region EnterpriseAdminGroup

    /// <summary>
    /// Administrator group keyed by EnterpriseAdminID. It holds a name, a description, an optional
    /// Flags value, two free text fields and the collection of hosts associated with it. Property
    /// setters notify on change, while the Hosts collection is swapped silently and never becomes
    /// null.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("EnterpriseAdminID")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.SerializableAttribute()]
    public class EnterpriseAdminGroup: global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        private global::System.Guid _EnterpriseAdminID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid EnterpriseAdminID
        {
            get
            {
                return this._EnterpriseAdminID;
            }
            set
            {
                if (this._EnterpriseAdminID != value)
                {
                    this._EnterpriseAdminID = value;
                    this.OnPropertyChanged("EnterpriseAdminID");
                }
            }
        }

        private string _AdminName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminName
        {
            get
            {
                return this._AdminName;
            }
            set
            {
                // A difference only in case counts as a change: "Admins" and "admins" are unequal
                // under ordinal string comparison.
                if (this._AdminName != value)
                {
                    this._AdminName = value;
                    this.OnPropertyChanged("AdminName");
                }
            }
        }

        private string _AdminDescription;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminDescription
        {
            get
            {
                return this._AdminDescription;
            }
            set
            {
                if (this._AdminDescription != value)
                {
                    this._AdminDescription = value;
                    this.OnPropertyChanged("AdminDescription");
                }
            }
        }

        /// <summary>
        /// Nullable 64-bit value. This class defines and checks no bit meanings, so any long, or
        /// null, is stored.
        /// </summary>
        private global::System.Nullable<long> _Flags;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> Flags
        {
            get
            {
                return this._Flags;
            }
            set
            {
                // Null compared with 0 reports a change, so clearing a zero Flags value to null
                // raises PropertyChanged.
                if (this._Flags != value)
                {
                    this._Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }

        private string _Text1;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text1
        {
            get
            {
                return this._Text1;
            }
            set
            {
                if (this._Text1 != value)
                {
                    this._Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }

        private string _Text2;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text2
        {
            get
            {
                return this._Text2;
            }
            set
            {
                if (this._Text2 != value)
                {
                    this._Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Starts empty so Hosts is usable on a new group. Adding a Host here sets nothing on that
        /// Host.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<Host> _Hosts = new global::System.Collections.ObjectModel.Collection<Host>();

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<Host> Hosts
        {
            get
            {
                return _Hosts;
            }
            set
            {
                // Null is discarded. The existing collection, with any items it already holds,
                // stays in place and no event is raised.
                if (value != null)
                {
                    _Hosts = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Holds this group's subscribers; it is not serialized as a data member.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // Subscribing null leaves the chain unchanged.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(initialHandler, value);
                    // If another thread changed the field since the snapshot, the returned chain
                    // differs and the loop repeats with it.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // Remove matches delegates by target and method, and the last matching entry
                    // is taken out.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(initialHandler, value);
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Read once into a local so an unsubscribe between the null test and the call cannot
            // race with it.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    #endregion

    #region VMToNetwork

    /// <summary>
    /// Link between a virtual machine and a host network card, keyed by VMToNetworkID. It carries
    /// the adapter's MAC address and an optional position among the machine's networks. Both ends
    /// are plain references, so this entity can sit in HostNic.VMToNetworks while pointing back to
    /// that HostNic; reference-preserving serialization handles the resulting cycle.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("VMToNetworkID")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.SerializableAttribute()]
    public class VMToNetwork: global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        /// <summary>
        /// Optional ordering value. Nothing here requires it to be unique, positive or contiguous
        /// across a machine's links, and null is allowed.
        /// </summary>
        private global::System.Nullable<int> _NetworkOrder;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> NetworkOrder
        {
            get
            {
                return this._NetworkOrder;
            }
            set
            {
                // Null to 1 and 1 to 2 both raise PropertyChanged; 2 to 2 raises nothing.
                if (this._NetworkOrder != value)
                {
                    this._NetworkOrder = value;
                    this.OnPropertyChanged("NetworkOrder");
                }
            }
        }

        private global::System.Guid _VMToNetworkID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid VMToNetworkID
        {
            get
            {
                return this._VMToNetworkID;
            }
            set
            {
                if (this._VMToNetworkID != value)
                {
                    this._VMToNetworkID = value;
                    this.OnPropertyChanged("VMToNetworkID");
                }
            }
        }

        /// <summary>
        /// Stored as given, with no parsing or normalization. The same address in another case or
        /// with other separators is a different value and raises a change.
        /// </summary>
        private string _MacAddress;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MacAddress
        {
            get
            {
                return this._MacAddress;
            }
            set
            {
                if (this._MacAddress != value)
                {
                    this._MacAddress = value;
                    this.OnPropertyChanged("MacAddress");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Set independently of HostNic.VMToNetworks. Assigning this does not add the link to that
        /// collection, and adding the link there does not set this property.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public HostNic HostNic
        {
            get;
            set;
        }

        /// <summary>
        /// Owning machine reference; like HostNic above, it is a silent auto-property.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public VirtualMachine VirtualMachine
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Subscriber chain, changed only through the add and remove accessors below.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(initialHandler, value);
                    // The compare-and-swap keeps concurrent subscriptions from overwriting each
                    // other.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(initialHandler, value);
                    // Same swap for removal; a lost race repeats the loop.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so the chain tested is the chain invoked.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    #endregion

    #region UserFilter

    /// <summary>
    /// Saved filter for a named data source and user, keyed by UserFilterID. It stores the column
    /// layout and filter expression as strings, creation and modification times, an
    /// AutoAdjustDateValues switch and the exclusions attached to it. The class only stores these
    /// values; it does not parse the layout or expression, and it does not update either time.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("UserFilterID")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.SerializableAttribute()]
    public class UserFilter: global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        private global::System.Guid _UserFilterID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid UserFilterID
        {
            get
            {
                return this._UserFilterID;
            }
            set
            {
                if (this._UserFilterID != value)
                {
                    this._UserFilterID = value;
                    this.OnPropertyChanged("UserFilterID");
                }
            }
        }

        private string _DataSourceName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DataSourceName
        {
            get
            {
                return this._DataSourceName;
            }
            set
            {
                if (this._DataSourceName != value)
                {
                    this._DataSourceName = value;
                    this.OnPropertyChanged("DataSourceName");
                }
            }
        }

        private string _FilterName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FilterName
        {
            get
            {
                return this._FilterName;
            }
            set
            {
                if (this._FilterName != value)
                {
                    this._FilterName = value;
                    this.OnPropertyChanged("FilterName");
                }
            }
        }

        private string _UserName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName
        {
            get
            {
                return this._UserName;
            }
            set
            {
                if (this._UserName != value)
                {
                    this._UserName = value;
                    this.OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Layout text is opaque here. Any string, including null, is accepted and compared
        /// ordinally.
        /// </summary>
        private string _ColumnLayout;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ColumnLayout
        {
            get
            {
                return this._ColumnLayout;
            }
            set
            {
                if (this._ColumnLayout != value)
                {
                    this._ColumnLayout = value;
                    this.OnPropertyChanged("ColumnLayout");
                }
            }
        }

        /// <summary>
        /// The expression is not parsed or validated on assignment, so an invalid expression is
        /// stored like any other string.
        /// </summary>
        private string _FilterExpression;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FilterExpression
        {
            get
            {
                return this._FilterExpression;
            }
            set
            {
                if (this._FilterExpression != value)
                {
                    this._FilterExpression = value;
                    this.OnPropertyChanged("FilterExpression");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only and ignores Kind. Replacing a Local value with a
        /// Utc value of the same ticks raises no event and keeps the old Kind in the field.
        /// </summary>
        private global::System.DateTime _CreatedTime;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime CreatedTime
        {
            get
            {
                return this._CreatedTime;
            }
            set
            {
                if (this._CreatedTime != value)
                {
                    this._CreatedTime = value;
                    this.OnPropertyChanged("CreatedTime");
                }
            }
        }

        /// <summary>
        /// The other setters do not refresh this. Callers that change the filter must set it
        /// themselves if it should track edits.
        /// </summary>
        private global::System.DateTime _ModifiedTime;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime ModifiedTime
        {
            get
            {
                return this._ModifiedTime;
            }
            set
            {
                if (this._ModifiedTime != value)
                {
                    this._ModifiedTime = value;
                    this.OnPropertyChanged("ModifiedTime");
                }
            }
        }

        /// <summary>
        /// Flag stored as given; this class adjusts no dates based on it.
        /// </summary>
        private bool _AutoAdjustDateValues;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool AutoAdjustDateValues
        {
            get
            {
                return this._AutoAdjustDateValues;
            }
            set
            {
                if (this._AutoAdjustDateValues != value)
                {
                    this._AutoAdjustDateValues = value;
                    this.OnPropertyChanged("AutoAdjustDateValues");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Starts empty. Exclusions added here keep their own UserFilterID and UserFilter values,
        /// which this collection does not set.
        /// </summary>
        private global::System.Collections.ObjectModel.Collection<UserFilterExclusion> _UserFilterExclusions = new global::System.Collections.ObjectModel.Collection<UserFilterExclusion>();

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Collections.ObjectModel.Collection<UserFilterExclusion> UserFilterExclusions
        {
            get
            {
                return _UserFilterExclusions;
            }
            set
            {
                // Null leaves the current collection in place.
                if (value != null)
                {
                    _UserFilterExclusions = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Subscribers for this filter.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // The new chain is built from the snapshot; the field changes only on a
                    // successful swap.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(initialHandler, value);
                    // Returns the value found in the field; if it equals the snapshot, the swap
                    // happened and the loop ends.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    // Removing from a null chain returns null, so unsubscribing before any
                    // subscription does nothing.
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(initialHandler, value);
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Local copy, for the same reason as in the other entities: an unsubscribe between
            // check and call cannot null it.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                // Runs each handler in turn on the calling thread.
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    #endregion

    #region UserFilterExclusion

    /// <summary>
    /// One exclusion belonging to a user filter, identified by the pair UserFilterID and
    /// ExclusionKey rather than by an id of its own. Two instances with the same filter and the
    /// same key are the same entity to the data-services client, while the same key under another
    /// filter is a separate entity. Each exclusion carries a creation time and an optional expiry.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute(new string[] {
            "UserFilterID",
            "ExclusionKey"})]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.SerializableAttribute()]
    public class UserFilterExclusion: global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        // Part of the composite key, and a duplicate of the filter reference below. Setting one
        // does not update the other, so both must be set to agree.
        private global::System.Guid _UserFilterID;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid UserFilterID
        {
            get
            {
                return this._UserFilterID;
            }
            set
            {
                if (this._UserFilterID != value)
                {
                    this._UserFilterID = value;
                    this.OnPropertyChanged("UserFilterID");
                }
            }
        }

        // Second half of the key. It is compared ordinally, so keys that differ only by case are
        // distinct.
        private string _ExclusionKey;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ExclusionKey
        {
            get
            {
                return this._ExclusionKey;
            }
            set
            {
                if (this._ExclusionKey != value)
                {
                    this._ExclusionKey = value;
                    this.OnPropertyChanged("ExclusionKey");
                }
            }
        }

        private global::System.DateTime _CreatedTime;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime CreatedTime
        {
            get
            {
                return this._CreatedTime;
            }
            set
            {
                if (this._CreatedTime != value)
                {
                    this._CreatedTime = value;
                    this.OnPropertyChanged("CreatedTime");
                }
            }
        }

        // Null means no expiry value is stored. The lifted comparison treats null to a time as a
        // change, and two times with equal ticks as no change whatever their Kind. Nothing here
        // checks for or removes expired exclusions.
        private global::System.Nullable<global::System.DateTime> _ExpirationTime;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> ExpirationTime
        {
            get
            {
                return this._ExpirationTime;
            }
            set
            {
                if (this._ExpirationTime != value)
                {
                    this._ExpirationTime = value;
                    this.OnPropertyChanged("ExpirationTime");
                }
            }
        }

        #endregion

        #region Navigation Properties

        // Back-reference to the owning filter; it is not kept in step with
        // UserFilter.UserFilterExclusions or with UserFilterID.
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public UserFilter UserFilter
        {
            get;
            set;
        }

        #endregion

        // Subscriber chain for this exclusion.
        private global::System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(initialHandler, value);
                    // Retries with the returned chain whenever another thread changed the field
                    // first.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(initialHandler, value);
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Snapshot so the null test and the call see the same chain.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    #endregion

    #region WorkflowStateEvent

    /// <summary>
    /// Named event available in a named workflow state, keyed by WorkflowStateEventId and linked to
    /// its WorkflowInfo. UserEvent is a plain flag stored for callers; this class holds no
    /// transition logic.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Services.Common.DataServiceKeyAttribute("WorkflowStateEventId")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [global::System.SerializableAttribute()]
    public class WorkflowStateEvent: global::System.ComponentModel.INotifyPropertyChanged
    {
        #region Primitive Properties

        /// <summary>
        /// The key attribute spells this property WorkflowStateEventId with a lower-case d, and the
        /// two must stay identical for the key to resolve.
        /// </summary>
        private global::System.Guid _WorkflowStateEventId;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid WorkflowStateEventId
        {
            get
            {
                return this._WorkflowStateEventId;
            }
            set
            {
                if (this._WorkflowStateEventId != value)
                {
                    this._WorkflowStateEventId = value;
                    this.OnPropertyChanged("WorkflowStateEventId");
                }
            }
        }

        private string _StateName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string StateName
        {
            get
            {
                return this._StateName;
            }
            set
            {
                if (this._StateName != value)
                {
                    this._StateName = value;
                    this.OnPropertyChanged("StateName");
                }
            }
        }

        /// <summary>
        /// State and event names are ordinal strings. This class checks neither how they pair nor
        /// whether they are unique within a workflow.
        /// </summary>
        private string _EventName;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EventName
        {
            get
            {
                return this._EventName;
            }
            set
            {
                if (this._EventName != value)
                {
                    this._EventName = value;
                    this.OnPropertyChanged("EventName");
                }
            }
        }

        /// <summary>
        /// Defaults to false on a new instance.
        /// </summary>
        private bool _UserEvent;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool UserEvent
        {
            get
            {
                return this._UserEvent;
            }
            set
            {
                if (this._UserEvent != value)
                {
                    this._UserEvent = value;
                    this.OnPropertyChanged("UserEvent");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Owning workflow reference; changing it raises no PropertyChanged.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowInfo WorkflowInfo
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Subscriber chain; null when nothing is subscribed.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(initialHandler, value);
                    // The loop ends once the swap finds the field unchanged since the snapshot.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler initialHandler;
                global::System.ComponentModel.PropertyChangedEventHandler currentHandler = this._PropertyChanged;
                do
                {
                    initialHandler = currentHandler;
                    global::System.ComponentModel.PropertyChangedEventHandler newHandler = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(initialHandler, value);
                    // Removal uses the same swap-and-retry as subscription.
                    currentHandler = global::System.Threading.Interlocked.CompareExchange(ref this._PropertyChanged, newHandler, initialHandler);
                }
                while ((object)currentHandler != (object)initialHandler);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copied so a concurrent unsubscribe cannot null the delegate between test and call.
            global::System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                // Reached from every setter path that changed a value; nothing else calls this
                // method.
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    #endregion
}
