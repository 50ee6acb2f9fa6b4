using System;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Data.Services.Common;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.EvteToModel.Common;

namespace WellaNor.EvteToModel
{
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    [DataServiceKey("Id")]
    public class ReconfigureRequest : INotifyPropertyChanged
    {
        #region Navigation Properties
        [DataMember]
        public Collection<ReconfigureRequestNetwork> ReconfigureRequestNetworks
        {
            get
            {
                return _ReconfigureRequestNetworks;
            }
            set
            {
                if (value != null)
                {
                    _ReconfigureRequestNetworks = value;
                }
            }
        }
        private Collection<ReconfigureRequestNetwork> _ReconfigureRequestNetworks = new Collection<ReconfigureRequestNetwork>();
        
        [DataMember]
        public Collection<ReconfigureRequestStorage> ReconfigureRequestStorages
        {
            get
            {
                return _ReconfigureRequestStorages;
            }
            set
            {
                if (value != null)
                {
                    _ReconfigureRequestStorages = value;
                }
            }
        }
        private Collection<ReconfigureRequestStorage> _ReconfigureRequestStorages = new Collection<ReconfigureRequestStorage>();
        #endregion
        internal Guid VirtualMachineId { get; set; }
        internal VirtualMachine VirtualMachine { get; set; }

        /// <summary>
        /// Computes the difference in size on all attached disks requested in storage size as compared to the original size
        /// </summary>
        /// <returns>the change in storage capacity</returns>
        public int StorageCapacityDelta()
        {
            int delta = 0;
            foreach (ReconfigureRequestStorage request in this.ReconfigureRequestStorages)
            {
                switch ((ReconfigureDeviceOperation)request.Operation)
                {
                    case ReconfigureDeviceOperation.Delete:
                    {
                        delta -= request.OriginalDiskSize;
                        break;
                    }
                    case ReconfigureDeviceOperation.Add:
                    {
                        delta += request.RequestedDiskSize;
                        break;
                    }
                    case ReconfigureDeviceOperation.Update:
                    {
                        delta += request.RequestedDiskSize - request.OriginalDiskSize;
                        break;
                    }
                    default:
                        break;
                }

            }
            return delta;
        }
        #region Primitive Properties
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
        private int _Id;

        [DataMember]
        public int InitialCPU
        {
            get
            {
                return _InitialCPU;
            }
            set
            {
                if (_InitialCPU != value)
                {
                    _InitialCPU = value;
                    OnPropertyChanged("InitialCPU");
                }
            }
        }
        private int _InitialCPU;

        [DataMember]
        public int RequestedCPU
        {
            get
            {
                return _RequestedCPU;
            }
            set
            {
                if (_RequestedCPU != value)
                {
                    _RequestedCPU = value;
                    OnPropertyChanged("RequestedCPU");
                }
            }
        }
        private int _RequestedCPU;

        [DataMember]
        public int InitialMemoryMB
        {
            get
            {
                return _InitialMemoryMB;
            }
            set
            {
                if (_InitialMemoryMB != value)
                {
                    _InitialMemoryMB = value;
                    OnPropertyChanged("InitialMemoryMB");
                }
            }
        }
        private int _InitialMemoryMB;

        [DataMember]
        public int RequestedMemoryMB
        {
            get
            {
                return _RequestedMemoryMB;
            }
            set
            {
                if (_RequestedMemoryMB != value)
                {
                    _RequestedMemoryMB = value;
                    OnPropertyChanged("RequestedMemoryMB");
                }
            }
        }
        private int _RequestedMemoryMB;

        [DataMember]
        public Nullable<Guid> StateOperationUniqueId
        {
            get
            {
                return _StateOperationUniqueId;
            }
            set
            {
                if (_StateOperationUniqueId != value)
                {
                    _StateOperationUniqueId = value;
                    OnPropertyChanged("StateOperationUniqueId");
                }
            }
        }
        private Nullable<Guid> _StateOperationUniqueId;

        [DataMember]
        public Guid EntityId
        {
            get
            {
                return _EntityId;
            }
            set
            {
                if (_EntityId != value)
                {
                    _EntityId = value;
                    OnPropertyChanged("EntityId");
                }
            }
        }
        private Guid _EntityId;
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
