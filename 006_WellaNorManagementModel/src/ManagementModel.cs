namespace WellaNor.ManagementModel
{
    using System;
    using System.Data.Services.Client;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;


    [DataServiceKeyAttribute("ResourcePoolID")]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class ResourcePool : object, System.ComponentModel.INotifyPropertyChanged
    {

        private System.Collections.ObjectModel.Collection<HostReservation> _HostReservations = new System.Collections.ObjectModel.Collection<HostReservation>();

        private System.Collections.ObjectModel.Collection<VirtualMachine> _VirtualMachines = new System.Collections.ObjectModel.Collection<VirtualMachine>();

        private System.Guid _ResourcePoolID;

        private string _ResourcePoolUniqueID;

        private string _ResourcePoolName;

        private string _ResourcePoolDesc;

        private System.Nullable<int> _ResourcePoolMemoryMB;

        private System.Nullable<int> _ResourcePoolCPU;

        private System.Nullable<long> _Flags;

        private string _Text1;

        private string _Text2;
        [DataMemberAttribute()]
        public System.Guid ResourcePoolID
        {
            get
            {
                return this._ResourcePoolID;
            }
            set
            {
                if ((this._ResourcePoolID != value))
                {
                    this._ResourcePoolID = value;
                    this.OnPropertyChanged("ResourcePoolID");
                }
            }
        }

        [DataMemberAttribute()]
        public string ResourcePoolUniqueID
        {
            get
            {
                return this._ResourcePoolUniqueID;
            }
            set
            {
                if ((this._ResourcePoolUniqueID != value))
                {
                    this._ResourcePoolUniqueID = value;
                    this.OnPropertyChanged("ResourcePoolUniqueID");
                }
            }
        }

        [DataMemberAttribute()]
        public string ResourcePoolName
        {
            get
            {
                return this._ResourcePoolName;
            }
            set
            {
                if ((this._ResourcePoolName != value))
                {
                    this._ResourcePoolName = value;
                    this.OnPropertyChanged("ResourcePoolName");
                }
            }
        }

        [DataMemberAttribute()]
        public string ResourcePoolDesc
        {
            get
            {
                return this._ResourcePoolDesc;
            }
            set
            {
                if ((this._ResourcePoolDesc != value))
                {
                    this._ResourcePoolDesc = value;
                    this.OnPropertyChanged("ResourcePoolDesc");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<int> ResourcePoolMemoryMB
        {
            get
            {
                return this._ResourcePoolMemoryMB;
            }
            set
            {
                if ((this._ResourcePoolMemoryMB != value))
                {
                    this._ResourcePoolMemoryMB = value;
                    this.OnPropertyChanged("ResourcePoolMemoryMB");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<int> ResourcePoolCPU
        {
            get
            {
                return this._ResourcePoolCPU;
            }
            set
            {
                if ((this._ResourcePoolCPU != value))
                {
                    this._ResourcePoolCPU = value;
                    this.OnPropertyChanged("ResourcePoolCPU");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<long> Flags
        {
            get
            {
                return this._Flags;
            }
            set
            {
                if ((this._Flags != value))
                {
                    this._Flags = value;
                    this.OnPropertyChanged("Flags");
                }
            }
        }

        [DataMemberAttribute()]
        public string Text1
        {
            get
            {
                return this._Text1;
            }
            set
            {
                if ((this._Text1 != value))
                {
                    this._Text1 = value;
                    this.OnPropertyChanged("Text1");
                }
            }
        }

        [DataMemberAttribute()]
        public string Text2
        {
            get
            {
                return this._Text2;
            }
            set
            {
                if ((this._Text2 != value))
                {
                    this._Text2 = value;
                    this.OnPropertyChanged("Text2");
                }
            }
        }

        [DataMemberAttribute()]
        public Host Host { get; set; }

        [DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<HostReservation> HostReservations
        {
            get
            {
                return this._HostReservations;
            }
            set
            {
                if ((value != null))
                {
                    this._HostReservations = value;
                }
            }
        }

        [DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<VirtualMachine> VirtualMachines
        {
            get
            {
                return this._VirtualMachines;
            }
            set
            {
                if ((value != null))
                {
                    this._VirtualMachines = value;
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataServiceKeyAttribute("id")]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class UICustomization : object, System.ComponentModel.INotifyPropertyChanged
    {

        private System.Guid _id;

        private Nullable<System.DateTime> _lastmodified;

        private Nullable<bool> _showdashboard;

        private Nullable<bool> _showvmgrid;

        private Nullable<bool> _showvmgridfilters;

        private Nullable<bool> _showvmgridmultiselect;

        private Nullable<bool> _showvmgridexport;

        private string _vmgriddefaultcolumns;

        private Nullable<bool> _showpendinggrid;

        private Nullable<bool> _showpendinggridexport;

        private Nullable<bool> _showreclaimgrid;

        private Nullable<bool> _showreclaimgridexport;

        private Nullable<bool> _showexpiregrid;

        private Nullable<bool> _showexpiregridexport;

        private Nullable<bool> _showrecentgrid;

        private Nullable<bool> _showrecentgridexport;

        private string _requestvmshownfields;

        private Nullable<int> _defaultinitialpage;

        private Nullable<bool> _showvmgridextracolumns;

        private Nullable<bool> _showreclaimcolumns;
        [DataMemberAttribute()]
        public System.Guid id
        {
            get
            {
                return this._id;
            }
            set
            {
                if ((this._id != value))
                {
                    this._id = value;
                    this.OnPropertyChanged("id");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<System.DateTime> lastmodified
        {
            get
            {
                return this._lastmodified;
            }
            set
            {
                if ((this._lastmodified != value))
                {
                    this._lastmodified = value;
                    this.OnPropertyChanged("lastmodified");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showdashboard
        {
            get
            {
                return this._showdashboard;
            }
            set
            {
                if ((this._showdashboard != value))
                {
                    this._showdashboard = value;
                    this.OnPropertyChanged("showdashboard");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showvmgrid
        {
            get
            {
                return this._showvmgrid;
            }
            set
            {
                if ((this._showvmgrid != value))
                {
                    this._showvmgrid = value;
                    this.OnPropertyChanged("showvmgrid");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showvmgridfilters
        {
            get
            {
                return this._showvmgridfilters;
            }
            set
            {
                if ((this._showvmgridfilters != value))
                {
                    this._showvmgridfilters = value;
                    this.OnPropertyChanged("showvmgridfilters");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showvmgridmultiselect
        {
            get
            {
                return this._showvmgridmultiselect;
            }
            set
            {
                if ((this._showvmgridmultiselect != value))
                {
                    this._showvmgridmultiselect = value;
                    this.OnPropertyChanged("showvmgridmultiselect");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showvmgridexport
        {
            get
            {
                return this._showvmgridexport;
            }
            set
            {
                if ((this._showvmgridexport != value))
                {
                    this._showvmgridexport = value;
                    this.OnPropertyChanged("showvmgridexport");
                }
            }
        }

        [DataMemberAttribute()]
        public string vmgriddefaultcolumns
        {
            get
            {
                return this._vmgriddefaultcolumns;
            }
            set
            {
                if ((this._vmgriddefaultcolumns != value))
                {
                    this._vmgriddefaultcolumns = value;
                    this.OnPropertyChanged("vmgriddefaultcolumns");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showpendinggrid
        {
            get
            {
                return this._showpendinggrid;
            }
            set
            {
                if ((this._showpendinggrid != value))
                {
                    this._showpendinggrid = value;
                    this.OnPropertyChanged("showpendinggrid");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showpendinggridexport
        {
            get
            {
                return this._showpendinggridexport;
            }
            set
            {
                if ((this._showpendinggridexport != value))
                {
                    this._showpendinggridexport = value;
                    this.OnPropertyChanged("showpendinggridexport");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showreclaimgrid
        {
            get
            {
                return this._showreclaimgrid;
            }
            set
            {
                if ((this._showreclaimgrid != value))
                {
                    this._showreclaimgrid = value;
                    this.OnPropertyChanged("showreclaimgrid");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showreclaimgridexport
        {
            get
            {
                return this._showreclaimgridexport;
            }
            set
            {
                if ((this._showreclaimgridexport != value))
                {
                    this._showreclaimgridexport = value;
                    this.OnPropertyChanged("showreclaimgridexport");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showexpiregrid
        {
            get
            {
                return this._showexpiregrid;
            }
            set
            {
                if ((this._showexpiregrid != value))
                {
                    this._showexpiregrid = value;
                    this.OnPropertyChanged("showexpiregrid");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showexpiregridexport
        {
            get
            {
                return this._showexpiregridexport;
            }
            set
            {
                if ((this._showexpiregridexport != value))
                {
                    this._showexpiregridexport = value;
                    this.OnPropertyChanged("showexpiregridexport");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showrecentgrid
        {
            get
            {
                return this._showrecentgrid;
            }
            set
            {
                if ((this._showrecentgrid != value))
                {
                    this._showrecentgrid = value;
                    this.OnPropertyChanged("showrecentgrid");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showrecentgridexport
        {
            get
            {
                return this._showrecentgridexport;
            }
            set
            {
                if ((this._showrecentgridexport != value))
                {
                    this._showrecentgridexport = value;
                    this.OnPropertyChanged("showrecentgridexport");
                }
            }
        }

        [DataMemberAttribute()]
        public string requestvmshownfields
        {
            get
            {
                return this._requestvmshownfields;
            }
            set
            {
                if ((this._requestvmshownfields != value))
                {
                    this._requestvmshownfields = value;
                    this.OnPropertyChanged("requestvmshownfields");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<int> defaultinitialpage
        {
            get
            {
                return this._defaultinitialpage;
            }
            set
            {
                if ((this._defaultinitialpage != value))
                {
                    this._defaultinitialpage = value;
                    this.OnPropertyChanged("defaultinitialpage");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showvmgridextracolumns
        {
            get
            {
                return this._showvmgridextracolumns;
            }
            set
            {
                if ((this._showvmgridextracolumns != value))
                {
                    this._showvmgridextracolumns = value;
                    this.OnPropertyChanged("showvmgridextracolumns");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<bool> showreclaimcolumns
        {
            get
            {
                return this._showreclaimcolumns;
            }
            set
            {
                if ((this._showreclaimcolumns != value))
                {
                    this._showreclaimcolumns = value;
                    this.OnPropertyChanged("showreclaimcolumns");
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataServiceKeyAttribute("UserLogId")]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class UserLog : object, System.ComponentModel.INotifyPropertyChanged
    {

        private int _UserLogId;

        private string _UserName;

        private System.DateTime _Timestamp;

        private byte _Type;

        private string _Message;
        [DataMemberAttribute()]
        public int UserLogId
        {
            get
            {
                return this._UserLogId;
            }
            set
            {
                if ((this._UserLogId != value))
                {
                    this._UserLogId = value;
                    this.OnPropertyChanged("UserLogId");
                }
            }
        }

        [DataMemberAttribute()]
        public string UserName
        {
            get
            {
                return this._UserName;
            }
            set
            {
                if ((this._UserName != value))
                {
                    this._UserName = value;
                    this.OnPropertyChanged("UserName");
                }
            }
        }

        [DataMemberAttribute()]
        public System.DateTime Timestamp
        {
            get
            {
                return this._Timestamp;
            }
            set
            {
                if ((this._Timestamp != value))
                {
                    this._Timestamp = value;
                    this.OnPropertyChanged("Timestamp");
                }
            }
        }

        [DataMemberAttribute()]
        public byte Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                if ((this._Type != value))
                {
                    this._Type = value;
                    this.OnPropertyChanged("Type");
                }
            }
        }

        [DataMemberAttribute()]
        public string Message
        {
            get
            {
                return this._Message;
            }
            set
            {
                if ((this._Message != value))
                {
                    this._Message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }

        [DataMemberAttribute()]
        public ProvisioningGroup ProvisioningGroup { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataServiceKeyAttribute("WorkflowID")]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class WorkflowInfo : object, System.ComponentModel.INotifyPropertyChanged
    {

        private System.Collections.ObjectModel.Collection<VirtualMachineTemplate> _VirtualMachineTemplates = new System.Collections.ObjectModel.Collection<VirtualMachineTemplate>();

        private System.Collections.ObjectModel.Collection<WorkflowStateEvent> _WorkflowStateEvents = new System.Collections.ObjectModel.Collection<WorkflowStateEvent>();

        private System.Guid _WorkflowID;

        private string _WorkflowName;

        private string _AssemblyFQN;

        private string _WorkflowDescription;

        private string _WorkflowBuildTagType;
        [DataMemberAttribute()]
        public System.Guid WorkflowID
        {
            get
            {
                return this._WorkflowID;
            }
            set
            {
                if ((this._WorkflowID != value))
                {
                    this._WorkflowID = value;
                    this.OnPropertyChanged("WorkflowID");
                }
            }
        }

        [DataMemberAttribute()]
        public string WorkflowName
        {
            get
            {
                return this._WorkflowName;
            }
            set
            {
                if ((this._WorkflowName != value))
                {
                    this._WorkflowName = value;
                    this.OnPropertyChanged("WorkflowName");
                }
            }
        }

        [DataMemberAttribute()]
        public string AssemblyFQN
        {
            get
            {
                return this._AssemblyFQN;
            }
            set
            {
                if ((this._AssemblyFQN != value))
                {
                    this._AssemblyFQN = value;
                    this.OnPropertyChanged("AssemblyFQN");
                }
            }
        }

        [DataMemberAttribute()]
        public string WorkflowDescription
        {
            get
            {
                return this._WorkflowDescription;
            }
            set
            {
                if ((this._WorkflowDescription != value))
                {
                    this._WorkflowDescription = value;
                    this.OnPropertyChanged("WorkflowDescription");
                }
            }
        }

        [DataMemberAttribute()]
        public string WorkflowBuildTagType
        {
            get
            {
                return this._WorkflowBuildTagType;
            }
            set
            {
                if ((this._WorkflowBuildTagType != value))
                {
                    this._WorkflowBuildTagType = value;
                    this.OnPropertyChanged("WorkflowBuildTagType");
                }
            }
        }

        [DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<VirtualMachineTemplate> VirtualMachineTemplates
        {
            get
            {
                return this._VirtualMachineTemplates;
            }
            set
            {
                if ((value != null))
                {
                    this._VirtualMachineTemplates = value;
                }
            }
        }

        [DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowStateEvent> WorkflowStateEvents
        {
            get
            {
                return this._WorkflowStateEvents;
            }
            set
            {
                if ((value != null))
                {
                    this._WorkflowStateEvents = value;
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
