/*
 * Records one network interface of a physical machine as a serializable entity keyed by a Guid,
 * holding its MAC address, name and IP address as plain strings. Setters store and announce a
 * value only when it differs from the current one, and the owning machine reference raises no
 * notification.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    [global::System.Data.Services.Common.DataServiceKeyAttribute("PhysicalNetworkID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    [Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class PhysicalNetwork : INotifyPropertyChanged
    {
        #region Primitive Properties
        [DataMember()]
        public global::System.Guid PhysicalNetworkID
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
        private global::System.Guid _PhysicalNetworkID;
    
        [DataMember()]
        public string MacAddress
        {
            get
            {
                return _MacAddress;
            }
            set
            {
                // The address text is kept exactly as given and no format is parsed or checked.
                // Two spellings of the same MAC address, such as upper and lower case, therefore
                // count as different values and each raises an event.
                if (_MacAddress != value)
                {
                    _MacAddress = value;
                    OnPropertyChanged("MacAddress");
                }
            }
        }
        private string _MacAddress;
    
        [DataMember()]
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
        private string _Name;
    
        [DataMember()]
        public string IpAddress
        {
            get
            {
                return _IpAddress;
            }
            set
            {
                // Any string is accepted, including null or empty; a different string object with
                // equal text is not a change.
                if (_IpAddress != value)
                {
                    _IpAddress = value;
                    OnPropertyChanged("IpAddress");
                }
            }
        }
        private string _IpAddress;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// This is a plain auto-property: pointing the interface at another machine triggers no
        /// PropertyChanged, and nothing here updates the machine side of the link.
        /// </summary>
        [DataMember()]
        public PhysicalMachine PhysicalMachine { get; set; }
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
