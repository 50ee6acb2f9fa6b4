namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// There are no comments for CostProfile in the schema.
    /// </summary>
    [DataContractAttribute(IsReference = true)]
    [DataServiceKeyAttribute("CostProfileID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class CostProfile : INotifyPropertyChanged
    {
        private System.Guid _CostProfileID;

        private string _CostProfileName;

        private string _CostProfileDescription;

        private decimal _MemoryCost = default(decimal);

        private decimal _DiskCost = default(decimal);

        private Nullable<long> _Flags = default(Nullable<long>);

        private string _Text1;

        private string _Text2;

        private decimal _CpuCost = default(decimal);

        private Collection<global::WellaNor.ManagementModel.Host> _Hosts = new Collection<global::WellaNor.ManagementModel.Host>();

        private Collection<global::WellaNor.ManagementModel.PhysicalMachine> _PhysicalMachines = new Collection<global::WellaNor.ManagementModel.PhysicalMachine>();

        #region Primitive Properties
        /// <summary>
        /// There are no comments for Property CostProfileID in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public System.Guid CostProfileID
        {
            get
            {
                return this._CostProfileID;
            }
            set
            {
                if ((this._CostProfileID != value))
                {
                    this._CostProfileID = value;
                    this.OnPropertyChanged("CostProfileID");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property CostProfileName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string CostProfileName
        {
            get
            {
                return this._CostProfileName;
            }
            set
            {
                if ((this._CostProfileName != value))
                {
                    this._CostProfileName = value;
                    this.OnPropertyChanged("CostProfileName");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property CostProfileDescription in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string CostProfileDescription
        {
            get
            {
                return this._CostProfileDescription;
            }
            set
            {
                if ((this._CostProfileDescription != value))
                {
                    this._CostProfileDescription = value;
                    this.OnPropertyChanged("CostProfileDescription");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property MemoryCost in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public decimal MemoryCost
        {
            get
            {
                return this._MemoryCost;
            }
            set
            {
                if ((this._MemoryCost != value))
                {
                    this._MemoryCost = value;
                    this.OnPropertyChanged("MemoryCost");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property DiskCost in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public decimal DiskCost
        {
            get
            {
                return this._DiskCost;
            }
            set
            {
                if ((this._DiskCost != value))
                {
                    this._DiskCost = value;
                    this.OnPropertyChanged("DiskCost");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property Flags in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<long> Flags
        {
            get
            {
                return this._Flags;
            }
            set
            {
                if ((this._Flags != value))
                {
                    this._Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property Text1 in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string Text1
        {
            get
            {
                return this._Text1;
            }
            set
            {
                if ((this._Text1 != value))
                {
                    this._Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property Text2 in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string Text2
        {
            get
            {
                return this._Text2;
            }
            set
            {
                if ((this._Text2 != value))
                {
                    this._Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property CpuCost in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public decimal CpuCost
        {
            get
            {
                return this._CpuCost;
            }
            set
            {
                if ((this._CpuCost != value))
                {
                    this._CpuCost = value;
                    this.OnPropertyChanged("CpuCost");
                }
            }
        }
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for Hosts in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.Host> Hosts
        {
            get
            {
                return this._Hosts;
            }
            set
            {
                if ((value != null))
                {
                    this._Hosts = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for PhysicalMachines in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.PhysicalMachine> PhysicalMachines
        {
            get
            {
                return this._PhysicalMachines;
            }
            set
            {
                if ((value != null))
                {
                    this._PhysicalMachines = value;
                }
            }
        }
        #endregion
        /// <summary>
        /// This event is raised when the value of the property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This method is called when the value of any property is changed
        /// </summary>
        /// <param name="propertyName">The name of the property whose value is changed</param>
        private void OnPropertyChanged(String propertyName)
        {
            if((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
