#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for VirtualMachine in the schema.
    /// </summary>
    [DataServiceKey("VirtualMachineID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class VirtualMachine : INotifyPropertyChanged
    {
        private Guid _VirtualMachineID;

        private string _VirtualMachineName;

        private Collection<VirtualMachineProperty> _VirtualMachineProperties = new Collection<VirtualMachineProperty>();

        [DataMember]
        public Guid VirtualMachineID
        {
            get
            {
                return _VirtualMachineID;
            }

            set
            {
                if (_VirtualMachineID != value)
                {
                    _VirtualMachineID = value;
                    OnPropertyChanged("VirtualMachineID");
                }
            }
        }

        [DataMember]
        public string VirtualMachineName
        {
            get
            {
                return _VirtualMachineName;
            }

            set
            {
                if (_VirtualMachineName != value)
                {
                    _VirtualMachineName = value;
                    OnPropertyChanged("VirtualMachineName");
                }
            }
        }

        /// <summary>
        /// Get or set the target of the VirtualMachineProperties navigation property
        /// </summary>
        [DataMember]
        public Collection<VirtualMachineProperty> VirtualMachineProperties
        {
            get { return _VirtualMachineProperties; }
            set
            {
                if (value != null)
                {
                    _VirtualMachineProperties = value;
                }
            }
        }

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
