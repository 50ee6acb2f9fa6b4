/*
 * Describes one hardware management controller as a serializable entity keyed by a Guid. It holds
 * identification tags, model, firmware, physical location down to data center, row and rack, the
 * hardware type, a management web address and the interface version. Scalar setters raise
 * PropertyChanged only when the value actually changes, while the endpoint reference and the
 * machine collection are plain navigation members that raise nothing. The string constants offer
 * known values for the interface and hardware type, but no setter checks against them, so any text
 * is stored as given.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    [global::System.Data.Services.Common.DataServiceKeyAttribute("PhysicalControllerID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    [Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class PhysicalController : INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// These are const, so their values are copied into each assembly that reads them; changing
        /// one means rebuilding those callers too, or they keep the old text.
        /// </summary>
        public const string InterfaceIloTwo = "iLO2";
        public const string InterfaceIloThree = "iLO3";
        public const string InterfaceIdracSix = "iDRAC6";
        public const string InterfaceUcs = "UCSM";
        /// <summary>
        /// HardwareType accepts any string; Standalone and Chassis are available for callers to
        /// compare against, and a comparison with == is case-sensitive.
        /// </summary>
        public const string StandaloneHardwareType = "Standalone";
        public const string ChassisHardwareType = "Chassis";
        #endregion
        #region Primitive Properties
        [DataMember()]
        public global::System.Guid PhysicalControllerID
        {
            get
            {
                return _PhysicalControllerID;
            }
            set
            {
                // Guid compares by value, so reassigning the same identifier, even as a separate
                // Guid parsed from the same text, raises no event.
                if (_PhysicalControllerID != value)
                {
                    _PhysicalControllerID = value;
                    OnPropertyChanged("PhysicalControllerID");
                }
            }
        }
        private global::System.Guid _PhysicalControllerID;
    
        [DataMember()]
        public string ServiceTag
        {
            get
            {
                return _ServiceTag;
            }
            set
            {
                // String inequality compares contents, so setting equal text held in a different
                // string object leaves the field and listeners untouched; going from null to null
                // is also no change.
                if (_ServiceTag != value)
                {
                    _ServiceTag = value;
                    OnPropertyChanged("ServiceTag");
                }
            }
        }
        private string _ServiceTag;
    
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
        private string _Model;
    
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
        private string _AssetTag;
    
        [DataMember()]
        public string FirmwareVersion
        {
            get
            {
                return _FirmwareVersion;
            }
            set
            {
                if (_FirmwareVersion != value)
                {
                    _FirmwareVersion = value;
                    OnPropertyChanged("FirmwareVersion");
                }
            }
        }
        private string _FirmwareVersion;
    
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
        private string _DataCenter;
    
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
        private string _Row;
    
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
        private string _Rack;
    
        [DataMember()]
        public string HardwareType
        {
            get
            {
                return _HardwareType;
            }
            set
            {
                // Nothing is checked here: a value other than the HardwareType constants above,
                // including null or different casing, is stored and announced like any other.
                if (_HardwareType != value)
                {
                    _HardwareType = value;
                    OnPropertyChanged("HardwareType");
                }
            }
        }
        private string _HardwareType;
    
        [DataMember()]
        public string ManagementWebUri
        {
            get
            {
                return _ManagementWebUri;
            }
            set
            {
                if (_ManagementWebUri != value)
                {
                    _ManagementWebUri = value;
                    OnPropertyChanged("ManagementWebUri");
                }
            }
        }
        private string _ManagementWebUri;
    
        [DataMember()]
        public string InterfaceVersion
        {
            get
            {
                return _InterfaceVersion;
            }
            set
            {
                if (_InterfaceVersion != value)
                {
                    _InterfaceVersion = value;
                    OnPropertyChanged("InterfaceVersion");
                }
            }
        }
        private string _InterfaceVersion;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// This is an auto-property with no change notification, so listeners on PropertyChanged
        /// are not told when the endpoint is swapped.
        /// </summary>
        [DataMember()]
        public ManagementEndpoint ManagementEndpoint { get; set; }
        
        [DataMember()]
        public Collection<PhysicalMachine> PhysicalMachines
        {
            get
            {
                return _PhysicalMachines;
            }
            set
            {
                // A null assignment is ignored and the current collection is kept, so code using
                // the property never has to replace a null. Reassigning a collection raises no
                // PropertyChanged, and adding or removing machines gives no notice either, since
                // Collection<T> has no change events.
                if ((value != null))
                {
                    _PhysicalMachines = value;
                }
            }
        }
        /// <summary>
        /// The initializer gives a new instance an empty collection. The data-contract serializer
        /// creates objects without running field initializers, so a deserialized instance whose
        /// data lacks this member can still hold null here.
        /// </summary>
        private Collection<PhysicalMachine> _PhysicalMachines = new Collection<PhysicalMachine>();
        #endregion
        #region Changed Methods
    
        public event PropertyChangedEventHandler PropertyChanged;
    
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
