/*
 * Stores one named property value recorded in a virtual machine's history, as a serializable
 * entity keyed by an integer Id. Alongside the name and string value it keeps three independent
 * flags marking the entry as hidden, runtime or encrypted. Every scalar setter updates its field
 * and raises PropertyChanged only on change. The back-reference to the owning history entry is an
 * auto-property that raises nothing.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    [Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class VirtualMachineHistoryProperty : INotifyPropertyChanged
    {
        #region Primitive Properties
        [DataMember()]
        public int Id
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
        private int _Id;
    
        [DataMember()]
        public string PropertyName
        {
            get
            {
                return _PropertyName;
            }
            set
            {
                if (_PropertyName != value)
                {
                    _PropertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        private string _PropertyName;
    
        /// <summary>
        /// The value is held only as a string, so any other type must be turned into text before it
        /// is set here; null and empty are accepted.
        /// </summary>
        [DataMember()]
        public string PropertyValue
        {
            get
            {
                return _PropertyValue;
            }
            set
            {
                if (_PropertyValue != value)
                {
                    _PropertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
        private string _PropertyValue;
    
        [DataMember()]
        public bool IsHidden
        {
            get
            {
                return _IsHidden;
            }
            set
            {
                // The flags are stored independently; nothing stops an entry from being hidden,
                // runtime and encrypted at once.
                if (_IsHidden != value)
                {
                    _IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        private bool _IsHidden;
    
        [DataMember()]
        public bool IsRuntime
        {
            get
            {
                return _IsRuntime;
            }
            set
            {
                if (_IsRuntime != value)
                {
                    _IsRuntime = value;
                    OnPropertyChanged("IsRuntime");
                }
            }
        }
        private bool _IsRuntime;
    
        [DataMember()]
        public bool IsEncrypted
        {
            get
            {
                return _IsEncrypted;
            }
            set
            {
                // This flag is only a marker: setting it does not encrypt or decrypt PropertyValue
                // anywhere in this class, so the value text is kept and serialized exactly as
                // assigned.
                if (_IsEncrypted != value)
                {
                    _IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }
        private bool _IsEncrypted;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// Setting the owning history entry raises no PropertyChanged and does not touch the other
        /// side of that relation.
        /// </summary>
        [DataMember()]
        public VirtualMachineHistory VirtualMachineHistory { get; set; }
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
