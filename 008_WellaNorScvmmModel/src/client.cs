namespace WellaNor.ScvmmModel {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data.Services.Client;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    /// <summary>
    /// There are no comments for WellaNor_Scvmm.ScvmmServer in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Serializable()]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    public class ScvmmServer : INotifyPropertyChanged {
        /// <summary>
        /// Create a new ScvmmServer object.
        /// </summary>
        public ScvmmServer() {
        }
        private int _Id;
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private System.Guid _ManagementEndpointID;
        /// <summary>
        /// There are no comments for ManagementEndpointID in the schema.
        /// </summary>
        [DataMember()]
        public System.Guid ManagementEndpointID
        {
            get
            {
                return this._ManagementEndpointID;
            }
            set
            {
                if (this._ManagementEndpointID != value)
                {
                    this._ManagementEndpointID = value;
                    this.OnPropertyChanged("ManagementEndpointID");
                }
            }
        }
        private Collection<VMTemplate> _VMTemplates = new Collection<VMTemplate>();
        /// <summary>
        /// There are no comments for VMTemplates in the schema.
        /// </summary>
        [DataMember()]
        public Collection<VMTemplate> VMTemplates
        {
            get
            {
                return this._VMTemplates;
            }
            set
            {
                if (value != null)
                {
                    this._VMTemplates = value;
                }
            }
        }
        private Collection<HardwareProfile> _HardwareProfiles = new Collection<HardwareProfile>();
        /// <summary>
        /// There are no comments for HardwareProfiles in the schema.
        /// </summary>
        [DataMember()]
        public Collection<HardwareProfile> HardwareProfiles
        {
            get
            {
                return this._HardwareProfiles;
            }
            set
            {
                if (value != null)
                {
                    this._HardwareProfiles = value;
                }
            }
        }
        private Collection<GuestOSProfile> _GuestOSProfiles = new Collection<GuestOSProfile>();
        /// <summary>
        /// There are no comments for GuestOSProfiles in the schema.
        /// </summary>
        [DataMember()]
        public Collection<GuestOSProfile> GuestOSProfiles
        {
            get
            {
                return this._GuestOSProfiles;
            }
            set
            {
                if (value != null)
                {
                    this._GuestOSProfiles = value;
                }
            }
        }
        private Collection<VirtualHardDisk> _VirtualHardDisks = new Collection<VirtualHardDisk>();
        /// <summary>
        /// There are no comments for VirtualHardDisks in the schema.
        /// </summary>
        [DataMember()]
        public Collection<VirtualHardDisk> VirtualHardDisks
        {
            get
            {
                return this._VirtualHardDisks;
            }
            set
            {
                if (value != null)
                {
                    this._VirtualHardDisks = value;
                }
            }
        }
        private Collection<ISO> _ISOs = new Collection<ISO>();
        /// <summary>
        /// There are no comments for ISOs in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ISO> ISOs
        {
            get
            {
                return this._ISOs;
            }
            set
            {
                if (value != null)
                {
                    this._ISOs = value;
                }
            }
        }
        private Collection<Network> _Networks = new Collection<Network>();
        /// <summary>
        /// There are no comments for Networks in the schema.
        /// </summary>
        [DataMember()]
        public Collection<Network> Networks
        {
            get
            {
                return this._Networks;
            }
            set
            {
                if (value != null)
                {
                    this._Networks = value;
                }
            }
        }
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
            remove {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
        }
        private void OnPropertyChanged(string propertyName) {
            var handler = this._propertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor_Scvmm.VMTemplate in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Serializable()]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    public class VMTemplate : INotifyPropertyChanged {
        /// <summary>
        /// Create a new VMTemplate object.
        /// </summary>
        public VMTemplate() {
        }
        private int _Id;
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private string _Name;
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private int _CPUCount;
        /// <summary>
        /// There are no comments for CPUCount in the schema.
        /// </summary>
        [DataMember()]
        public int CPUCount
        {
            get
            {
                return this._CPUCount;
            }
            set
            {
                if (this._CPUCount != value)
                {
                    this._CPUCount = value;
                    this.OnPropertyChanged("CPUCount");
                }
            }
        }
        private int _MemoryInMB;
        /// <summary>
        /// There are no comments for MemoryInMB in the schema.
        /// </summary>
        [DataMember()]
        public int MemoryInMB
        {
            get
            {
                return this._MemoryInMB;
            }
            set
            {
                if (this._MemoryInMB != value)
                {
                    this._MemoryInMB = value;
                    this.OnPropertyChanged("MemoryInMB");
                }
            }
        }
        private string _OperatingSystem;
        /// <summary>
        /// There are no comments for OperatingSystem in the schema.
        /// </summary>
        [DataMember()]
        public string OperatingSystem
        {
            get
            {
                return this._OperatingSystem;
            }
            set
            {
                if (this._OperatingSystem != value)
                {
                    this._OperatingSystem = value;
                    this.OnPropertyChanged("OperatingSystem");
                }
            }
        }
        private string _CPUType;
        /// <summary>
        /// There are no comments for CPUType in the schema.
        /// </summary>
        [DataMember()]
        public string CPUType
        {
            get
            {
                return this._CPUType;
            }
            set
            {
                if (this._CPUType != value)
                {
                    this._CPUType = value;
                    this.OnPropertyChanged("CPUType");
                }
            }
        }
        private string _Description;
        /// <summary>
        /// There are no comments for Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private System.Guid _UniqueId;
        /// <summary>
        /// There are no comments for UniqueId in the schema.
        /// </summary>
        [DataMember()]
        public System.Guid UniqueId
        {
            get
            {
                return this._UniqueId;
            }
            set
            {
                if (this._UniqueId != value)
                {
                    this._UniqueId = value;
                    this.OnPropertyChanged("UniqueId");
                }
            }
        }
        /// <summary>
        /// There are no comments for WellaNor_Scvmm.ScvmmServer in the schema.
        /// </summary>
        [DataMember()]
        public ScvmmServer ScvmmServer
        {
            get;
            set;
        }
        private bool _IsCustomizable;
        /// <summary>
        /// There are no comments for IsCustomizable in the schema.
        /// </summary>
        [DataMember()]
        public bool IsCustomizable
        {
            get
            {
                return this._IsCustomizable;
            }
            set
            {
                if (this._IsCustomizable != value)
                {
                    this._IsCustomizable = value;
                    this.OnPropertyChanged("IsCustomizable");
                }
            }
        }
        private Collection<VirtualHardDisk> _VirtualHardDisks = new Collection<VirtualHardDisk>();
        /// <summary>
        /// There are no comments for VirtualHardDisks in the schema.
        /// </summary>
        [DataMember()]
        public Collection<VirtualHardDisk> VirtualHardDisks
        {
            get
            {
                return this._VirtualHardDisks;
            }
            set
            {
                if (value != null)
                {
                    this._VirtualHardDisks = value;
                }
            }
        }
        private Collection<ISO> _ISOs = new Collection<ISO>();
        /// <summary>
        /// There are no comments for ISOs in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ISO> ISOs
        {
            get
            {
                return this._ISOs;
            }
            set
            {
                if (value != null)
                {
                    this._ISOs = value;
                }
            }
        }
        private Collection<Network> _Networks = new Collection<Network>();
        /// <summary>
        /// There are no comments for Networks in the schema.
        /// </summary>
        [DataMember()]
        public Collection<Network> Networks
        {
            get
            {
                return this._Networks;
            }
            set
            {
                if (value != null)
                {
                    this._Networks = value;
                }
            }
        }
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
            remove {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
        }
        private void OnPropertyChanged(string propertyName) {
            var handler = this._propertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor_Scvmm.HardwareProfile in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Serializable()]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    public class HardwareProfile : INotifyPropertyChanged {
        /// <summary>
        /// Create a new HardwareProfile object.
        /// </summary>
        public HardwareProfile() {
        }
        private int _Id;
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private int _CPUCount;
        /// <summary>
        /// There are no comments for CPUCount in the schema.
        /// </summary>
        [DataMember()]
        public int CPUCount
        {
            get
            {
                return this._CPUCount;
            }
            set
            {
                if (this._CPUCount != value)
                {
                    this._CPUCount = value;
                    this.OnPropertyChanged("CPUCount");
                }
            }
        }
        private string _CPUType;
        /// <summary>
        /// There are no comments for CPUType in the schema.
        /// </summary>
        [DataMember()]
        public string CPUType
        {
            get
            {
                return this._CPUType;
            }
            set
            {
                if (this._CPUType != value)
                {
                    this._CPUType = value;
                    this.OnPropertyChanged("CPUType");
                }
            }
        }
        private int _MemoryInMB;
        /// <summary>
        /// There are no comments for MemoryInMB in the schema.
        /// </summary>
        [DataMember()]
        public int MemoryInMB
        {
            get
            {
                return this._MemoryInMB;
            }
            set
            {
                if (this._MemoryInMB != value)
                {
                    this._MemoryInMB = value;
                    this.OnPropertyChanged("MemoryInMB");
                }
            }
        }
        private string _Name;
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private string _Description;
        /// <summary>
        /// There are no comments for Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private System.Guid _UniqueId;
        /// <summary>
        /// There are no comments for UniqueId in the schema.
        /// </summary>
        [DataMember()]
        public System.Guid UniqueId
        {
            get
            {
                return this._UniqueId;
            }
            set
            {
                if (this._UniqueId != value)
                {
                    this._UniqueId = value;
                    this.OnPropertyChanged("UniqueId");
                }
            }
        }
        /// <summary>
        /// There are no comments for WellaNor_Scvmm.ScvmmServer in the schema.
        /// </summary>
        [DataMember()]
        public ScvmmServer ScvmmServer
        {
            get;
            set;
        }
        private Collection<ISO> _ISOs = new Collection<ISO>();
        /// <summary>
        /// There are no comments for ISOs in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ISO> ISOs
        {
            get
            {
                return this._ISOs;
            }
            set
            {
                if (value != null)
                {
                    this._ISOs = value;
                }
            }
        }
        private Collection<Network> _Networks = new Collection<Network>();
        /// <summary>
        /// There are no comments for Networks in the schema.
        /// </summary>
        [DataMember()]
        public Collection<Network> Networks
        {
            get
            {
                return this._Networks;
            }
            set
            {
                if (value != null)
                {
                    this._Networks = value;
                }
            }
        }
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
            remove {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
        }
        private void OnPropertyChanged(string propertyName) {
            var handler = this._propertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor_Scvmm.VirtualHardDisk in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Serializable()]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    public class VirtualHardDisk : INotifyPropertyChanged {
        /// <summary>
        /// Create a new VirtualHardDisk object.
        /// </summary>
        public VirtualHardDisk() {
        }
        private int _Id;
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private string _VHDType;
        /// <summary>
        /// There are no comments for VHDType in the schema.
        /// </summary>
        [DataMember()]
        public string VHDType
        {
            get
            {
                return this._VHDType;
            }
            set
            {
                if (this._VHDType != value)
                {
                    this._VHDType = value;
                    this.OnPropertyChanged("VHDType");
                }
            }
        }
        private string _Name;
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private int _Size;
        /// <summary>
        /// There are no comments for Size in the schema.
        /// </summary>
        [DataMember()]
        public int Size
        {
            get
            {
                return this._Size;
            }
            set
            {
                if (this._Size != value)
                {
                    this._Size = value;
                    this.OnPropertyChanged("Size");
                }
            }
        }
        private string _Description;
        /// <summary>
        /// There are no comments for Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private System.Guid _UniqueId;
        /// <summary>
        /// There are no comments for UniqueId in the schema.
        /// </summary>
        [DataMember()]
        public System.Guid UniqueId
        {
            get
            {
                return this._UniqueId;
            }
            set
            {
                if (this._UniqueId != value)
                {
                    this._UniqueId = value;
                    this.OnPropertyChanged("UniqueId");
                }
            }
        }
        /// <summary>
        /// There are no comments for WellaNor_Scvmm.ScvmmServer in the schema.
        /// </summary>
        [DataMember()]
        public ScvmmServer ScvmmServer
        {
            get;
            set;
        }
        private Collection<VMTemplate> _VMTemplates = new Collection<VMTemplate>();
        /// <summary>
        /// There are no comments for VMTemplates in the schema.
        /// </summary>
        [DataMember()]
        public Collection<VMTemplate> VMTemplates
        {
            get
            {
                return this._VMTemplates;
            }
            set
            {
                if (value != null)
                {
                    this._VMTemplates = value;
                }
            }
        }
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
            remove {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
        }
        private void OnPropertyChanged(string propertyName) {
            var handler = this._propertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor_Scvmm.GuestOSProfile in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Serializable()]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    public class GuestOSProfile : INotifyPropertyChanged {
        /// <summary>
        /// Create a new GuestOSProfile object.
        /// </summary>
        public GuestOSProfile() {
        }
        private int _Id;
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private string _Name;
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private string _Description;
        /// <summary>
        /// There are no comments for Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private System.Guid _UniqueId;
        /// <summary>
        /// There are no comments for UniqueId in the schema.
        /// </summary>
        [DataMember()]
        public System.Guid UniqueId
        {
            get
            {
                return this._UniqueId;
            }
            set
            {
                if (this._UniqueId != value)
                {
                    this._UniqueId = value;
                    this.OnPropertyChanged("UniqueId");
                }
            }
        }
        /// <summary>
        /// There are no comments for WellaNor_Scvmm.ScvmmServer in the schema.
        /// </summary>
        [DataMember()]
        public ScvmmServer ScvmmServer
        {
            get;
            set;
        }
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
            remove {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
        }
        private void OnPropertyChanged(string propertyName) {
            var handler = this._propertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// There are no comments for WellaNor_Scvmm.Network in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Serializable()]
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    public class Network : INotifyPropertyChanged {
        /// <summary>
        /// Create a new Network object.
        /// </summary>
        public Network() {
        }
        private int _Id;
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private string _Name;
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private bool _IsLogical;
        /// <summary>
        /// There are no comments for IsLogical in the schema.
        /// </summary>
        [DataMember()]
        public bool IsLogical
        {
            get
            {
                return this._IsLogical;
            }
            set
            {
                if (this._IsLogical != value)
                {
                    this._IsLogical = value;
                    this.OnPropertyChanged("IsLogical");
                }
            }
        }
        private string _Description;
        /// <summary>
        /// There are no comments for Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private System.Guid _UniqueId;
        /// <summary>
        /// There are no comments for UniqueId in the schema.
        /// </summary>
        [DataMember()]
        public System.Guid UniqueId
        {
            get
            {
                return this._UniqueId;
            }
            set
            {
                if (this._UniqueId != value)
                {
                    this._UniqueId = value;
                    this.OnPropertyChanged("UniqueId");
                }
            }
        }
        /// <summary>
        /// There are no comments for WellaNor_Scvmm.ScvmmServer in the schema.
        /// </summary>
        [DataMember()]
        public ScvmmServer ScvmmServer
        {
            get;
            set;
        }
        private Collection<HardwareProfile> _HardwareProfiles = new Collection<HardwareProfile>();
        /// <summary>
        /// There are no comments for HardwareProfiles in the schema.
        /// </summary>
        [DataMember()]
        public Collection<HardwareProfile> HardwareProfiles
        {
            get
            {
                return this._HardwareProfiles;
            }
            set
            {
                if (value != null)
                {
                    this._HardwareProfiles = value;
                }
            }
        }
        private Collection<VMTemplate> _VMTemplates = new Collection<VMTemplate>();
        /// <summary>
        /// There are no comments for VMTemplates in the schema.
        /// </summary>
        [DataMember()]
        public Collection<VMTemplate> VMTemplates
        {
            get
            {
                return this._VMTemplates;
            }
            set
            {
                if (value != null)
                {
                    this._VMTemplates = value;
                }
            }
        }
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
            remove {
                var original = this._propertyChanged;
                PropertyChangedEventHandler assumed;
                do {
                    assumed = original;
                    var update = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    original = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, update, assumed);
                } while (original != assumed);
            }
        }
        private void OnPropertyChanged(string propertyName) {
            var handler = this._propertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
