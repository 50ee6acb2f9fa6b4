namespace WellaNor.ManagementModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for ManagementModel.StaticIPv4Address in the schema.
    /// </summary>
    [DataServiceKey("ID")]
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class StaticIPv4Address : INotifyPropertyChanged
    {
        private Guid _ID;

        private string _Hostname;

        private string _IPv4Address;

        private Nullable<long> _IPSortValue;

        private int _StaticIPv4AddressState;

        private Nullable<int> _NetworkInterfaceCardOffset;

        private DateTime _CreatedDate;

        private DateTime _LastModifiedDate;

        #region Primitive Properties

        /// <summary>
        /// There are no comments for ID in the schema.
        /// </summary>
        [DataMember()]
        public Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    _ID = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// There are no comments for Hostname in the schema.
        /// </summary>
        [DataMember()]
        public string Hostname
        {
            get
            {
                return _Hostname;
            }
            set
            {
                if (_Hostname != value)
                {
                    _Hostname = value;
                    OnPropertyChanged("Hostname");
                }
            }
        }

        /// <summary>
        /// There are no comments for IPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string IPv4Address
        {
            get
            {
                return _IPv4Address;
            }
            set
            {
                if (_IPv4Address != value)
                {
                    _IPv4Address = value;
                    OnPropertyChanged("IPv4Address");
                }
            }
        }

        /// <summary>
        /// There are no comments for IPSortValue in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<long> IPSortValue
        {
            get
            {
                return _IPSortValue;
            }
            set
            {
                if (_IPSortValue != value)
                {
                    _IPSortValue = value;
                    OnPropertyChanged("IPSortValue");
                }
            }
        }

        /// <summary>
        /// There are no comments for StaticIPv4AddressState in the schema.
        /// </summary>
        [DataMember()]
        public int StaticIPv4AddressState
        {
            get
            {
                return _StaticIPv4AddressState;
            }
            set
            {
                if (_StaticIPv4AddressState != value)
                {
                    _StaticIPv4AddressState = value;
                    OnPropertyChanged("StaticIPv4AddressState");
                }
            }
        }

        /// <summary>
        /// There are no comments for NetworkInterfaceCardOffset in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<int> NetworkInterfaceCardOffset
        {
            get
            {
                return _NetworkInterfaceCardOffset;
            }
            set
            {
                if (_NetworkInterfaceCardOffset != value)
                {
                    _NetworkInterfaceCardOffset = value;
                    OnPropertyChanged("NetworkInterfaceCardOffset");
                }
            }
        }

        /// <summary>
        /// There are no comments for CreatedDate in the schema.
        /// </summary>
        [DataMember()]
        public DateTime CreatedDate
        {
            get
            {
                return _CreatedDate;
            }
            set
            {
                if (_CreatedDate != value)
                {
                    _CreatedDate = value;
                    OnPropertyChanged("CreatedDate");
                }
            }
        }

        /// <summary>
        /// There are no comments for LastModifiedDate in the schema.
        /// </summary>
        [DataMember()]
        public DateTime LastModifiedDate
        {
            get
            {
                return _LastModifiedDate;
            }
            set
            {
                if (_LastModifiedDate != value)
                {
                    _LastModifiedDate = value;
                    OnPropertyChanged("LastModifiedDate");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// There are no comments for StaticIPv4NetworkProfile in the schema.
        /// </summary>
        [DataMember()]
        public ManagementModel.StaticIPv4NetworkProfile StaticIPv4NetworkProfile
        {
            get;
            set;
        }

        /// <summary>
        /// There are no comments for StaticIPv4Range in the schema.
        /// </summary>
        [DataMember()]
        public ManagementModel.StaticIPv4Range StaticIPv4Range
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
    }
}
