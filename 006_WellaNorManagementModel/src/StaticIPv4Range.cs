namespace WellaNor.ManagementModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for ManagementModel.StaticIPv4Range in the schema.
    /// </summary>
    [DataServiceKey("ID")]
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class StaticIPv4Range : INotifyPropertyChanged
    {
        private Guid _ID;

        private string _StaticIPv4RangeName;

        private string _IPv4RangeDescription;

        private string _BeginIPv4Address;

        private string _EndIPv4Address;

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
        /// There are no comments for StaticIPv4RangeName in the schema.
        /// </summary>
        [DataMember()]
        public string StaticIPv4RangeName
        {
            get
            {
                return _StaticIPv4RangeName;
            }
            set
            {
                if (_StaticIPv4RangeName != value)
                {
                    _StaticIPv4RangeName = value;
                    OnPropertyChanged("StaticIPv4RangeName");
                }
            }
        }

        /// <summary>
        /// There are no comments for IPv4RangeDescription in the schema.
        /// </summary>
        [DataMember()]
        public string IPv4RangeDescription
        {
            get
            {
                return _IPv4RangeDescription;
            }
            set
            {
                if (_IPv4RangeDescription != value)
                {
                    _IPv4RangeDescription = value;
                    OnPropertyChanged("IPv4RangeDescription");
                }
            }
        }

        /// <summary>
        /// There are no comments for BeginIPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string BeginIPv4Address
        {
            get
            {
                return _BeginIPv4Address;
            }
            set
            {
                if (_BeginIPv4Address != value)
                {
                    _BeginIPv4Address = value;
                    OnPropertyChanged("BeginIPv4Address");
                }
            }
        }

        /// <summary>
        /// There are no comments for EndIPv4Address in the schema.
        /// </summary>
        [DataMember()]
        public string EndIPv4Address
        {
            get
            {
                return _EndIPv4Address;
            }
            set
            {
                if (_EndIPv4Address != value)
                {
                    _EndIPv4Address = value;
                    OnPropertyChanged("EndIPv4Address");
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
        /// There are no comments for StaticIPv4NetworkProfile in the schema.
        /// </summary>
        [DataMember()]
        public ManagementModel.StaticIPv4NetworkProfile StaticIPv4NetworkProfile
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
