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
    /// There are no comments for PhysicalController in the schema.
    /// </summary>
    [DataServiceKey("PhysicalControllerID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class PhysicalController : INotifyPropertyChanged
    {
        private Guid _PhysicalControllerID;

        private string _ServiceTag;

        private string _Model;

        private string _AssetTag;

        private string _FirmwareVersion;

        private string _DataCenter;

        private string _Row;

        private string _Rack;

        private string _HardwareType;

        private string _ManagementWebUri;

        private string _InterfaceVersion;

        private Collection<PhysicalMachine> _PhysicalMachines = new Collection<PhysicalMachine>();

        private Collection<Tenant> _Tenants = new Collection<Tenant>();

        [DataMember]
        public Guid PhysicalControllerID
        {
            get
            {
                return _PhysicalControllerID;
            }

            set
            {
                if (_PhysicalControllerID != value)
                {
                    _PhysicalControllerID = value;
                    OnPropertyChanged("PhysicalControllerID");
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
        public string HardwareType
        {
            get
            {
                return _HardwareType;
            }

            set
            {
                if (_HardwareType != value)
                {
                    _HardwareType = value;
                    OnPropertyChanged("HardwareType");
                }
            }
        }

        [DataMember]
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

        [DataMember]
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

        /// <summary>
        /// Get or set the target of the ManagementEndpoint navigation property
        /// </summary>
        [DataMember]
        public ManagementEndpoint ManagementEndpoint { get; set; }

        /// <summary>
        /// Get or set the target of the PhysicalMachines navigation property
        /// </summary>
        [DataMember]
        public Collection<PhysicalMachine> PhysicalMachines
        {
            get { return _PhysicalMachines; }
            set
            {
                if (value != null)
                {
                    _PhysicalMachines = value;
                }
            }
        }

        /// <summary>
        /// Get or set the target of the Tenants navigation property
        /// </summary>
        [DataMember]
        public Collection<Tenant> Tenants
        {
            get { return _Tenants; }
            set
            {
                if (value != null)
                {
                    _Tenants = value;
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
