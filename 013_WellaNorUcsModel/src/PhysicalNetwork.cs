#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// There are no comments for PhysicalNetwork in the schema.
    /// </summary>
    [DataServiceKey("PhysicalNetworkID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class PhysicalNetwork : INotifyPropertyChanged
    {
        private Guid _PhysicalNetworkID;

        private string _MacAddress;

        private string _Name;

        private string _IpAddress;

        [DataMember]
        public Guid PhysicalNetworkID
        {
            get
            {
                return _PhysicalNetworkID;
            }

            set
            {
                if (_PhysicalNetworkID != value)
                {
                    _PhysicalNetworkID = value;
                    OnPropertyChanged("PhysicalNetworkID");
                }
            }
        }

        [DataMember]
        public string MacAddress
        {
            get
            {
                return _MacAddress;
            }

            set
            {
                if (_MacAddress != value)
                {
                    _MacAddress = value;
                    OnPropertyChanged("MacAddress");
                }
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public string IpAddress
        {
            get
            {
                return _IpAddress;
            }

            set
            {
                if (_IpAddress != value)
                {
                    _IpAddress = value;
                    OnPropertyChanged("IpAddress");
                }
            }
        }

        /// <summary>
        /// Get or set the target of the PhysicalMachine navigation property
        /// </summary>
        [DataMember]
        public PhysicalMachine PhysicalMachine { get; set; }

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
