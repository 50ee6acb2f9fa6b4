#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for Tenant in the schema.
    /// </summary>
    [DataServiceKey("Id")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class Tenant : INotifyPropertyChanged
    {
        private int _Id;

        private string _Name;

        private string _Dn;

        private string _Description;

        private int _Level;

        private Collection<Tenant> _Children = new Collection<Tenant>();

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
        public string Dn
        {
            get
            {
                return _Dn;
            }

            set
            {
                if (_Dn != value)
                {
                    _Dn = value;
                    OnPropertyChanged("Dn");
                }
            }
        }

        [DataMember]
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

        [DataMember]
        public int Level
        {
            get
            {
                return _Level;
            }

            set
            {
                if (_Level != value)
                {
                    _Level = value;
                    OnPropertyChanged("Level");
                }
            }
        }

        /// <summary>
        /// Get or set the target of the PhysicalController navigation property
        /// </summary>
        [DataMember]
        public PhysicalController PhysicalController { get; set; }

        /// <summary>
        /// Get or set the target of the Parent navigation property
        /// </summary>
        [DataMember]
        public Tenant Parent { get; set; }

        /// <summary>
        /// Get or set the target of the Children navigation property
        /// </summary>
        [DataMember]
        public Collection<Tenant> Children
        {
            get { return _Children; }
            set
            {
                if (value != null)
                {
                    _Children = value;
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
