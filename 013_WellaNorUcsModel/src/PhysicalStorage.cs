#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// There are no comments for PhysicalStorage in the schema.
    /// </summary>
    [DataServiceKey("PhysicalStorageID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class PhysicalStorage : INotifyPropertyChanged
    {
        private Guid _PhysicalStorageID;

        private long _Capacity;

        private string _Type;

        private string _Name;

        [DataMember]
        public Guid PhysicalStorageID
        {
            get
            {
                return _PhysicalStorageID;
            }

            set
            {
                if (_PhysicalStorageID != value)
                {
                    _PhysicalStorageID = value;
                    OnPropertyChanged("PhysicalStorageID");
                }
            }
        }

        [DataMember]
        public long Capacity
        {
            get
            {
                return _Capacity;
            }

            set
            {
                if (_Capacity != value)
                {
                    _Capacity = value;
                    OnPropertyChanged("Capacity");
                }
            }
        }

        [DataMember]
        public string Type
        {
            get
            {
                return _Type;
            }

            set
            {
                if (_Type != value)
                {
                    _Type = value;
                    OnPropertyChanged("Type");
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
