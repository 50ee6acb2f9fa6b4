#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for VirtualMachineTemplate in the schema.
    /// </summary>
    [DataServiceKey("VirtualMachineTemplateID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class VirtualMachineTemplate : INotifyPropertyChanged
    {
        private Guid _VirtualMachineTemplateID;

        [DataMember]
        public Guid VirtualMachineTemplateID
        {
            get
            {
                return _VirtualMachineTemplateID;
            }

            set
            {
                if (_VirtualMachineTemplateID != value)
                {
                    _VirtualMachineTemplateID = value;
                    OnPropertyChanged("VirtualMachineTemplateID");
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
