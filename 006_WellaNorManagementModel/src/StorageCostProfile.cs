/*
 * Names a storage cost profile as a serializable entity keyed by a Guid, with a name, a
 * description, a decimal disk cost and the host-to-storage links that refer to it. Scalar setters
 * notify through PropertyChanged only on a real change. The link collection cannot be set to null
 * through its setter, and changes to it are not announced.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    [Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class StorageCostProfile : INotifyPropertyChanged
    {
        #region Primitive Properties
        [DataMember()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
    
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
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        private string _Description;
    
        /// <summary>
        /// Decimal equality ignores trailing zeros, so with 1.0 stored, setting 1.00 is not a
        /// change: the field keeps scale 1 and no event fires, which matters if the value is later
        /// formatted. There is no range check, so zero or negative costs are stored.
        /// </summary>
        [DataMember()]
        public decimal DiskCost
        {
            get
            {
                return _DiskCost;
            }
            set
            {
                if (_DiskCost != value)
                {
                    _DiskCost = value;
                    OnPropertyChanged("DiskCost");
                }
            }
        }
        private decimal _DiskCost;
        #endregion
        #region Navigation Properties
        [DataMember()]
        public Collection<HostToStorage> HostToStorages
        {
            get
            {
                return _HostToStorages;
            }
            set
            {
                // Null assignments are dropped and the existing collection stays, so the getter
                // keeps returning a usable list; swapping in another collection raises no
                // PropertyChanged.
                if ((value != null))
                {
                    _HostToStorages = value;
                }
            }
        }
        /// <summary>
        /// The collection starts empty for new objects. Deserialization by the data-contract
        /// serializer skips this initializer, so an incoming profile without the member can carry
        /// null.
        /// </summary>
        private Collection<HostToStorage> _HostToStorages = new Collection<HostToStorage>();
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
