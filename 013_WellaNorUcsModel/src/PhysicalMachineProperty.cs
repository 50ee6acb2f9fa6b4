#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// There are no comments for PhysicalMachineProperty in the schema.
    /// </summary>
    [DataServiceKey("PhysicalMachinePropertyID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class PhysicalMachineProperty : INotifyPropertyChanged
    {
        private string _Name;

        private string _Value;

        private Guid _PhysicalMachinePropertyID;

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
        public string Value
        {
            get
            {
                return _Value;
            }

            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        [DataMember]
        public Guid PhysicalMachinePropertyID
        {
            get
            {
                return _PhysicalMachinePropertyID;
            }

            set
            {
                if (_PhysicalMachinePropertyID != value)
                {
                    _PhysicalMachinePropertyID = value;
                    OnPropertyChanged("PhysicalMachinePropertyID");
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
