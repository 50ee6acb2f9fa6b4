#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// There are no comments for PhysicalMachine in the schema.
    /// </summary>
    [DataServiceKey("PhysicalMachineID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class PhysicalMachine : INotifyPropertyChanged
    {
        private Guid _PhysicalMachineID;

        private string _AssetTag;

        private string _Vendor;

        private int _ProcessorCount;

        private int _MemoryInMB;

        private string _DataCenter;

        private string _Row;

        private string _Rack;

        private short _Slot;

        private string _BiosVersion;

        private string _Model;

        private string _ServiceTag;

        private Collection<PhysicalStorage> _PhysicalStorages = new Collection<PhysicalStorage>();

        private Nullable<Guid> _CostProfileID;

        private Collection<PhysicalNetwork> _PhysicalNetworks = new Collection<PhysicalNetwork>();

        private Collection<PhysicalMachineProperty> _PhysicalMachineProperties = new Collection<PhysicalMachineProperty>();

        private Collection<Pool> _Pools = new Collection<Pool>();

        [DataMember]
        public Guid PhysicalMachineID
        {
            get
            {
                return _PhysicalMachineID;
            }

            set
            {
                if (_PhysicalMachineID != value)
                {
                    _PhysicalMachineID = value;
                    OnPropertyChanged("PhysicalMachineID");
                }
            }
        }

        [DataMember]
        public string AssetTag
        {
            get
            {
                return _AssetTag;
            }

            set
            {
                if (_AssetTag != value)
                {
                    _AssetTag = value;
                    OnPropertyChanged("AssetTag");
                }
            }
        }

        [DataMember]
        public string Vendor
        {
            get
            {
                return _Vendor;
            }

            set
            {
                if (_Vendor != value)
                {
                    _Vendor = value;
                    OnPropertyChanged("Vendor");
                }
            }
        }

        [DataMember]
        public int ProcessorCount
        {
            get
            {
                return _ProcessorCount;
            }

            set
            {
                if (_ProcessorCount != value)
                {
                    _ProcessorCount = value;
                    OnPropertyChanged("ProcessorCount");
                }
            }
        }

        [DataMember]
        public int MemoryInMB
        {
            get
            {
                return _MemoryInMB;
            }

            set
            {
                if (_MemoryInMB != value)
                {
                    _MemoryInMB = value;
                    OnPropertyChanged("MemoryInMB");
                }
            }
        }

        [DataMember]
        public string DataCenter
        {
            get
            {
                return _DataCenter;
            }

            set
            {
                if (_DataCenter != value)
                {
                    _DataCenter = value;
                    OnPropertyChanged("DataCenter");
                }
            }
        }

        [DataMember]
        public string Row
        {
            get
            {
                return _Row;
            }

            set
            {
                if (_Row != value)
                {
                    _Row = value;
                    OnPropertyChanged("Row");
                }
            }
        }

        [DataMember]
        public string Rack
        {
            get
            {
                return _Rack;
            }

            set
            {
                if (_Rack != value)
                {
                    _Rack = value;
                    OnPropertyChanged("Rack");
                }
            }
        }

        [DataMember]
        public short Slot
        {
            get
            {
                return _Slot;
            }

            set
            {
                if (_Slot != value)
                {
                    _Slot = value;
                    OnPropertyChanged("Slot");
                }
            }
        }

        [DataMember]
        public string BiosVersion
        {
            get
            {
                return _BiosVersion;
            }

            set
            {
                if (_BiosVersion != value)
                {
                    _BiosVersion = value;
                    OnPropertyChanged("BiosVersion");
                }
            }
        }

        [DataMember]
        public string Model
        {
            get
            {
                return _Model;
            }

            set
            {
                if (_Model != value)
                {
                    _Model = value;
                    OnPropertyChanged("Model");
                }
            }
        }

        [DataMember]
        public string ServiceTag
        {
            get
            {
                return _ServiceTag;
            }

            set
            {
                if (_ServiceTag != value)
                {
                    _ServiceTag = value;
                    OnPropertyChanged("ServiceTag");
                }
            }
        }

        /// <summary>
        /// Get or set the target of the PhysicalStorages navigation property
        /// </summary>
        [DataMember]
        public Collection<PhysicalStorage> PhysicalStorages
        {
            get { return _PhysicalStorages; }
            set
            {
                if (value != null)
                {
                    _PhysicalStorages = value;
                }
            }
        }

        [DataMember]
        public Nullable<Guid> CostProfileID
        {
            get
            {
                return _CostProfileID;
            }

            set
            {
                if (_CostProfileID != value)
                {
                    _CostProfileID = value;
                    OnPropertyChanged("CostProfileID");
                }
            }
        }

        /// <summary>
        /// Get or set the target of the PhysicalController navigation property
        /// </summary>
        [DataMember]
        public PhysicalController PhysicalController { get; set; }

        /// <summary>
        /// Get or set the target of the VirtualMachine navigation property
        /// </summary>
        [DataMember]
        public VirtualMachine VirtualMachine { get; set; }

        /// <summary>
        /// Get or set the target of the PhysicalNetworks navigation property
        /// </summary>
        [DataMember]
        public Collection<PhysicalNetwork> PhysicalNetworks
        {
            get { return _PhysicalNetworks; }
            set
            {
                if (value != null)
                {
                    _PhysicalNetworks = value;
                }
            }
        }

        /// <summary>
        /// Get or set the target of the PhysicalMachineProperties navigation property
        /// </summary>
        [DataMember]
        public Collection<PhysicalMachineProperty> PhysicalMachineProperties
        {
            get { return _PhysicalMachineProperties; }
            set
            {
                if (value != null)
                {
                    _PhysicalMachineProperties = value;
                }
            }
        }

        /// <summary>
        /// Get or set the target of the Pools navigation property
        /// </summary>
        [DataMember]
        public Collection<Pool> Pools
        {
            get { return _Pools; }
            set
            {
                if (value != null)
                {
                    _Pools = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

#pragma warning restore 1591
