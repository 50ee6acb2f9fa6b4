namespace WellaNor.ManagementModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for ManagementModel.PhysicalMachine in the schema.
    /// </summary>
    [DataServiceKey("PhysicalMachineID")]
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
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

        #region Primitive Properties

        /// <summary>
        /// There are no comments for PhysicalMachineID in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for AssetTag in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for Vendor in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for ProcessorCount in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for MemoryInMB in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for DataCenter in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for Row in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for Rack in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for Slot in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for BiosVersion in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for Model in the schema.
        /// </summary>
        [DataMember()]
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

        /// <summary>
        /// There are no comments for ServiceTag in the schema.
        /// </summary>
        [DataMember()]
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

        #endregion

        #region Navigation Properties

        /// <summary>
        /// There are no comments for CostProfile in the schema.
        /// </summary>
        [DataMember()]
        public ManagementModel.CostProfile CostProfile
        {
            get;
            set;
        }

        /// <summary>
        /// There are no comments for VirtualMachine in the schema.
        /// </summary>
        [DataMember()]
        public ManagementModel.VirtualMachine VirtualMachine
        {
            get;
            set;
        }

        /// <summary>
        /// There are no comments for PhysicalMachineProperties in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.PhysicalMachineProperty> PhysicalMachineProperties
        {
            get
            {
                return _PhysicalMachineProperties;
            }
            set
            {
                if (value != null)
                {
                    _PhysicalMachineProperties = value;
                }
            }
        }
        private Collection<ManagementModel.PhysicalMachineProperty> _PhysicalMachineProperties = new Collection<ManagementModel.PhysicalMachineProperty>();

        /// <summary>
        /// There are no comments for PhysicalController in the schema.
        /// </summary>
        [DataMember()]
        public ManagementModel.PhysicalController PhysicalController
        {
            get;
            set;
        }

        /// <summary>
        /// There are no comments for PhysicalNetworks in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.PhysicalNetwork> PhysicalNetworks
        {
            get
            {
                return _PhysicalNetworks;
            }
            set
            {
                if (value != null)
                {
                    _PhysicalNetworks = value;
                }
            }
        }
        private Collection<ManagementModel.PhysicalNetwork> _PhysicalNetworks = new Collection<ManagementModel.PhysicalNetwork>();

        /// <summary>
        /// There are no comments for PhysicalStorages in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.PhysicalStorage> PhysicalStorages
        {
            get
            {
                return _PhysicalStorages;
            }
            set
            {
                if (value != null)
                {
                    _PhysicalStorages = value;
                }
            }
        }
        private Collection<ManagementModel.PhysicalStorage> _PhysicalStorages = new Collection<ManagementModel.PhysicalStorage>();

        #endregion
        /// <summary>
        /// The PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called after a property changes.
        /// </summary>
        /// <param name="propertyName">propertyName.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if ((handler != null))
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        ///  Swizzle Bios guid
        ///  into RFC space for cross-platform compliance: Bios guids are mixed-byte encoded, whereas Microsoft
        ///  GUIDs are not encoded at all.
        /// </summary>
        /// <param name="uuid">Bios guid</param>
        /// <returns>RFC-formatted Guid</returns>
        public static System.Guid SwizzleBiosGuid(System.Guid uuid)
        {
            string uuidString = uuid.ToString();
            string convertedGuidString =
                string.Empty +
                uuidString[6] + uuidString[7] + uuidString[4] + uuidString[5] + uuidString[2] + uuidString[3] + uuidString[0] + uuidString[1] + "-" +
                uuidString[11] + uuidString[12] + uuidString[9] + uuidString[10] + "-" +
                uuidString[16] + uuidString[17] + uuidString[14] + uuidString[15] + "-" +
                uuidString[19] + uuidString[20] + uuidString[21] + uuidString[22] + "-" +
                uuidString[24] + uuidString[25] + uuidString[26] + uuidString[27] + uuidString[28] + uuidString[29] + uuidString[30] + uuidString[31] + uuidString[32] + uuidString[33] + uuidString[34] + uuidString[35];

            return new Guid(convertedGuidString);
        }
    }
}
