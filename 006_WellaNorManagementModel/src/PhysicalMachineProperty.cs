/*
 * Holds a Name/Value string pair keyed by PhysicalMachinePropertyID and linked to one
 * PhysicalMachine. Each scalar setter stores and reports a value only when it differs from the
 * current one. The PhysicalMachine link is an auto-property that reports nothing.
 */
using System;
using System.Data.Services.Common;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WellaNor.ManagementModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKey("PhysicalMachinePropertyID")]
    [Serializable]
    [DataContractAttribute(IsReference = true)]
    public partial class PhysicalMachineProperty : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // Content comparison is case-sensitive, so "cpu" to "CPU" is a change.
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private string _Name;
    
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                // Stored as given. Null to empty string counts as a change.
                if (this._Value != value)
                {
                    this._Value = value;
                    this.OnPropertyChanged("Value");
                }
            }
        }
        private string _Value;
    
        /// <summary>
        /// DataServiceKey names this as the key. It defaults to Guid.Empty.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Guid PhysicalMachinePropertyID
        {
            get
            {
                return this._PhysicalMachinePropertyID;
            }
            set
            {
                if (this._PhysicalMachinePropertyID != value)
                {
                    this._PhysicalMachinePropertyID = value;
                    this.OnPropertyChanged("PhysicalMachinePropertyID");
                }
            }
        }
        private global::System.Guid _PhysicalMachinePropertyID;

        #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// Replacing the machine reference raises no PropertyChanged.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.PhysicalMachine PhysicalMachine { get; set; }

        #endregion

        #region INotifyPropertyChanged Members
    
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(String propertyName)
        {
            // Does nothing when no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
