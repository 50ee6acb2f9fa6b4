/*
 * Describes one storage unit of a physical machine as a serializable entity keyed by a Guid, with
 * a capacity held as a 64-bit count, a type label and a name. Each setter writes its field and
 * raises PropertyChanged only when the value changes. The link to the owning machine is an
 * auto-property without notification.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    [global::System.Data.Services.Common.DataServiceKeyAttribute("PhysicalStorageID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    [Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class PhysicalStorage : INotifyPropertyChanged
    {
        #region Primitive Properties
        [DataMember()]
        public global::System.Guid PhysicalStorageID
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
        private global::System.Guid _PhysicalStorageID;
    
        /// <summary>
        /// A long lets values beyond the int limit of about 2.1 billion fit. No unit is fixed here,
        /// and negative values are not rejected.
        /// </summary>
        [DataMember()]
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
        private long _Capacity;
    
        /// <summary>
        /// Type is free text with no set of allowed values in this class, so comparisons depend on
        /// the exact spelling and casing stored.
        /// </summary>
        [DataMember()]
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
        private string _Type;
    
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
        #endregion
        #region Navigation Properties
        /// <summary>
        /// Assigning the machine only sets this reference; nothing here updates the machine side of
        /// the link or raises an event.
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
