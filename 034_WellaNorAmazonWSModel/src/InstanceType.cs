using System;
using System.ComponentModel;
using System.Data.Services.Common;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace WellaNor.AmazonWSModel
{
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    [Serializable()]
    [DataServiceKey("Id")]
    public class InstanceType : INotifyPropertyChanged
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
        public string SizeName
        {
            get
            {
                return _SizeName;
            }
            set
            {
                if (_SizeName != value)
                {
                    _SizeName = value;
                    OnPropertyChanged("SizeName");
                }
            }
        }
        private string _SizeName;
        
        [DataMember()]
        public decimal Memory
        {
            get
            {
                return _Memory;
            }
            set
            {
                if (_Memory != value)
                {
                    _Memory = value;
                    OnPropertyChanged("Memory");
                }
            }
        }
        private decimal _Memory;
        
        [DataMember()]
        public decimal ComputeUnits
        {
            get
            {
                return _ComputeUnits;
            }
            set
            {
                if (_ComputeUnits != value)
                {
                    _ComputeUnits = value;
                    OnPropertyChanged("ComputeUnits");
                }
            }
        }
        private decimal _ComputeUnits;
        
        [DataMember()]
        public decimal InstanceStorage
        {
            get
            {
                return _InstanceStorage;
            }
            set
            {
                if (_InstanceStorage != value)
                {
                    _InstanceStorage = value;
                    OnPropertyChanged("InstanceStorage");
                }
            }
        }
        private decimal _InstanceStorage;
        
        [DataMember()]
        public string ApiName
        {
            get
            {
                return _ApiName;
            }
            set
            {
                if (_ApiName != value)
                {
                    _ApiName = value;
                    OnPropertyChanged("ApiName");
                }
            }
        }
        private string _ApiName;
        
        [DataMember()]
        public string IOPerformanceName
        {
            get
            {
                return _IOPerformanceName;
            }
            set
            {
                if (_IOPerformanceName != value)
                {
                    _IOPerformanceName = value;
                    OnPropertyChanged("IOPerformanceName");
                }
            }
        }
        private string _IOPerformanceName;
        
        [DataMember()]
        public short VirtualCores
        {
            get
            {
                return _VirtualCores;
            }
            set
            {
                if (_VirtualCores != value)
                {
                    _VirtualCores = value;
                    OnPropertyChanged("VirtualCores");
                }
            }
        }
        private short _VirtualCores;

        #endregion
        #region Navigation Properties
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.AmazonVirtualMachineTemplate> CloudBlueprints
        {
            get
            {
                return _CloudBlueprints;
            }
            set
            {
                if (value != null)
                {
                    _CloudBlueprints = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.AmazonVirtualMachineTemplate> _CloudBlueprints = new Collection<AmazonVirtualMachineTemplate>();

        #endregion
        #region ChangeTracking
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
