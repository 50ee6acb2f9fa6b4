namespace WellaNor.ManagementModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for ManagementModel.StaticIPv4NetworkProfile in the schema.
    /// </summary>
    [DataServiceKey("ID")]
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class StaticIPv4NetworkProfile : INotifyPropertyChanged
    {
        public byte ProfileType { get; set; }

        private Guid _ID;

        private string _StaticIPv4NetworkProfileName;

        private string _ProfileDescription;

        private string _SubnetMaskIPv4;

        private string _GatewayIPv4Address;

        private string _PrimaryDNSIPv4Address;

        private string _SecondaryDNSIPv4Address;

        private string _DnsSuffix;

        private string _DnsSearchSuffix;

        private string _PrimaryWinsIPv4Address;

        private string _SecondaryWinsIPv4Address;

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
        /// There are no comments for StaticIPv4NetworkProfileName in the schema.
        /// </summary>
        [DataMember()]
        public string StaticIPv4NetworkProfileName
        {
            get
            {
                return _StaticIPv4NetworkProfileName;
            }
            set
            {
                if (_StaticIPv4NetworkProfileName != value)
                {
                    _StaticIPv4NetworkProfileName = value;
                    OnPropertyChanged("StaticIPv4NetworkProfileName");
                }
            }
        }

        /// <summary>
        /// There are no comments for ProfileDescription in the schema.
        /// </summary>
        [DataMember()]
        public string ProfileDescription
        {
            get
            {
                return _ProfileDescription;
            }
            set
            {
                if (_ProfileDescription != value)
                {
                    _ProfileDescription = value;
                    OnPropertyChanged("ProfileDescription");
                }
            }
        }

        /// <summary>
        /// There are no comments for SubnetMaskIPv4 in the schema.
        /// </summary>
        [DataMember()]
        public string SubnetMaskIPv4
        {
            get
            {
                return _SubnetMaskIPv4;
            }
            set
            {
                if (_SubnetMaskIPv4 != value)
                {
                    _SubnetMaskIPv4 = value;
                    OnPropertyChanged("SubnetMaskIPv4");
                }
            }
        }

        /// <summary>
        /// There are no comments for GatewayIPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string GatewayIPv4Address
        {
            get
            {
                return _GatewayIPv4Address;
            }
            set
            {
                if (_GatewayIPv4Address != value)
                {
                    _GatewayIPv4Address = value;
                    OnPropertyChanged("GatewayIPv4Address");
                }
            }
        }

        /// <summary>
        /// There are no comments for PrimaryDNSIPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string PrimaryDNSIPv4Address
        {
            get
            {
                return _PrimaryDNSIPv4Address;
            }
            set
            {
                if (_PrimaryDNSIPv4Address != value)
                {
                    _PrimaryDNSIPv4Address = value;
                    OnPropertyChanged("PrimaryDNSIPv4Address");
                }
            }
        }

        /// <summary>
        /// There are no comments for SecondaryDNSIPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string SecondaryDNSIPv4Address
        {
            get
            {
                return _SecondaryDNSIPv4Address;
            }
            set
            {
                if (_SecondaryDNSIPv4Address != value)
                {
                    _SecondaryDNSIPv4Address = value;
                    OnPropertyChanged("SecondaryDNSIPv4Address");
                }
            }
        }

        /// <summary>
        /// There are no comments for DnsSuffix in the schema.
        /// </summary>
        [DataMember()]
        public string DnsSuffix
        {
            get
            {
                return _DnsSuffix;
            }
            set
            {
                if (_DnsSuffix != value)
                {
                    _DnsSuffix = value;
                    OnPropertyChanged("DnsSuffix");
                }
            }
        }

        /// <summary>
        /// There are no comments for DnsSearchSuffix in the schema.
        /// </summary>
        [DataMember()]
        public string DnsSearchSuffix
        {
            get
            {
                return _DnsSearchSuffix;
            }
            set
            {
                if (_DnsSearchSuffix != value)
                {
                    _DnsSearchSuffix = value;
                    OnPropertyChanged("DnsSearchSuffix");
                }
            }
        }

        /// <summary>
        /// There are no comments for PrimaryWinsIPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string PrimaryWinsIPv4Address
        {
            get
            {
                return _PrimaryWinsIPv4Address;
            }
            set
            {
                if (_PrimaryWinsIPv4Address != value)
                {
                    _PrimaryWinsIPv4Address = value;
                    OnPropertyChanged("PrimaryWinsIPv4Address");
                }
            }
        }

        /// <summary>
        /// There are no comments for SecondaryWinsIPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string SecondaryWinsIPv4Address
        {
            get
            {
                return _SecondaryWinsIPv4Address;
            }
            set
            {
                if (_SecondaryWinsIPv4Address != value)
                {
                    _SecondaryWinsIPv4Address = value;
                    OnPropertyChanged("SecondaryWinsIPv4Address");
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
        /// There are no comments for StaticIPv4Addresses in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.StaticIPv4Address> StaticIPv4Addresses
        {
            get
            {
                return _StaticIPv4Addresses;
            }
            set
            {
                if (value != null)
                {
                    _StaticIPv4Addresses = value;
                }
            }
        }
        private Collection<ManagementModel.StaticIPv4Address> _StaticIPv4Addresses = new Collection<ManagementModel.StaticIPv4Address>();

        /// <summary>
        /// There are no comments for StaticIPv4Ranges in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.StaticIPv4Range> StaticIPv4Ranges
        {
            get
            {
                return _StaticIPv4Ranges;
            }
            set
            {
                if (value != null)
                {
                    _StaticIPv4Ranges = value;
                }
            }
        }
        private Collection<ManagementModel.StaticIPv4Range> _StaticIPv4Ranges = new Collection<ManagementModel.StaticIPv4Range>();

        /// <summary>
        /// There are no comments for HostNicToReservations in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.HostNicToReservation> HostNicToReservations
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
        private Collection<ManagementModel.HostNicToReservation> _HostNicToReservations = new Collection<ManagementModel.HostNicToReservation>();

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
