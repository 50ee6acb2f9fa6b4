namespace WellaNor.ManagementModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for ManagementModel.User in the schema.
    /// </summary>
    [DataServiceKey("UserID")]
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class User : INotifyPropertyChanged
    {
        private int _UserID;

        private string _UserName;

        private string _UserNameDescription;

        #region Primitive Properties

        /// <summary>
        /// There are no comments for UserID in the schema.
        /// </summary>
        [DataMember()]
        public int UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                if (_UserID != value)
                {
                    _UserID = value;
                    OnPropertyChanged("UserID");
                }
            }
        }

        /// <summary>
        /// There are no comments for UserName in the schema.
        /// </summary>
        [DataMember()]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                if (_UserName != value)
                {
                    _UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// There are no comments for UserNameDescription in the schema.
        /// </summary>
        [DataMember()]
        public string UserNameDescription
        {
            get
            {
                return _UserNameDescription;
            }
            set
            {
                if (_UserNameDescription != value)
                {
                    _UserNameDescription = value;
                    OnPropertyChanged("UserNameDescription");
                }
            }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// There are no comments for ProvisioningGroup in the schema.
        /// </summary>
        [DataMember()]
        public ManagementModel.ProvisioningGroup ProvisioningGroup
        {
            get;
            set;
        }

        /// <summary>
        /// There are no comments for Requests in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.Request> Requests
        {
            get
            {
                return _Requests;
            }
            set
            {
                if (value != null)
                {
                    _Requests = value;
                }
            }
        }
        private Collection<ManagementModel.Request> _Requests = new Collection<ManagementModel.Request>();

        /// <summary>
        /// There are no comments for VirtualMachines in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.VirtualMachine> VirtualMachines
        {
            get
            {
                return _VirtualMachines;
            }
            set
            {
                if (value != null)
                {
                    _VirtualMachines = value;
                }
            }
        }
        private Collection<ManagementModel.VirtualMachine> _VirtualMachines = new Collection<ManagementModel.VirtualMachine>();

        /// <summary>
        /// There are no comments for VirtualMachines1 in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.VirtualMachine> VirtualMachines1
        {
            get
            {
                return _VirtualMachines1;
            }
            set
            {
                if (value != null)
                {
                    _VirtualMachines1 = value;
                }
            }
        }
        private Collection<ManagementModel.VirtualMachine> _VirtualMachines1 = new Collection<ManagementModel.VirtualMachine>();

        /// <summary>
        /// There are no comments for StateOperations in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.StateOperation> StateOperations
        {
            get
            {
                return _StateOperations;
            }
            set
            {
                if (value != null)
                {
                    _StateOperations = value;
                }
            }
        }
        private Collection<ManagementModel.StateOperation> _StateOperations = new Collection<ManagementModel.StateOperation>();

        /// <summary>
        /// There are no comments for ApprovalInstances in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ManagementModel.ApprovalInstance> ApprovalInstances
        {
            get
            {
                return _ApprovalInstances;
            }
            set
            {
                if (value != null)
                {
                    _ApprovalInstances = value;
                }
            }
        }
        private Collection<ManagementModel.ApprovalInstance> _ApprovalInstances = new Collection<ManagementModel.ApprovalInstance>();

        #endregion
        /// <summary>
        /// The PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called after a property changes.
        /// </summary>
        /// <param name="propertyName">propertyName.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if ((handler != null))
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
