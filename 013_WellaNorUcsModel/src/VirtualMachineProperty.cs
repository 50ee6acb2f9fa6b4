#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// There are no comments for VirtualMachineProperty in the schema.
    /// </summary>
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class VirtualMachineProperty : INotifyPropertyChanged
    {
        private int _Id;

        private string _PropertyName;

        private string _PropertyValue;

        private bool _IsHidden;

        private bool _IsRuntime;

        private bool _IsEncrypted;

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
        public bool IsHidden
        {
            get
            {
                return _IsHidden;
            }

            set
            {
                if (_IsHidden != value)
                {
                    _IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }

        [DataMember]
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

        [DataMember]
        public bool IsEncrypted
        {
            get
            {
                return _IsEncrypted;
            }

            set
            {
                if (_IsEncrypted != value)
                {
                    _IsEncrypted = value;
                    OnPropertyChanged("IsEncrypted");
                }
            }
        }

        /// <summary>
        /// Get or set the target of the VirtualMachine navigation property
        /// </summary>
        [DataMember]
        public VirtualMachine VirtualMachine { get; set; }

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
