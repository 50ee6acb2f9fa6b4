namespace WellaNor.ManagementModel {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    
    /// <summary>
    /// There are no comments for ControlLayout in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ControlLayout : INotifyPropertyChanged {
        private int _Id;

        private string _LayoutName;

        private string _LabelWidth;

        private string _ControlWidth;

        private string _FullDescription;

        private string _WorkflowOperationName;

        private string _Title;

        private string _Label;

        private bool _ShowConfirmation;

        private Collection<ControlInstance> _ControlInstances = new Collection<ControlInstance>();

        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((_Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// There are no comments for LayoutName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string LayoutName {
            get {
                return this._LayoutName;
            }
            set {
                if ((_LayoutName != value)) {
                    this._LayoutName = value;
                    this.OnPropertyChanged("LayoutName");
                }
            }
        }

        /// <summary>
        /// There are no comments for LabelWidth in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string LabelWidth {
            get {
                return this._LabelWidth;
            }
            set {
                if ((_LabelWidth != value)) {
                    this._LabelWidth = value;
                    this.OnPropertyChanged("LabelWidth");
                }
            }
        }

        /// <summary>
        /// There are no comments for ControlWidth in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string ControlWidth {
            get {
                return this._ControlWidth;
            }
            set {
                if ((_ControlWidth != value)) {
                    this._ControlWidth = value;
                    this.OnPropertyChanged("ControlWidth");
                }
            }
        }

        /// <summary>
        /// There are no comments for FullDescription in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string FullDescription {
            get {
                return this._FullDescription;
            }
            set {
                if ((_FullDescription != value)) {
                    this._FullDescription = value;
                    this.OnPropertyChanged("FullDescription");
                }
            }
        }

        /// <summary>
        /// There are no comments for WorkflowOperationName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string WorkflowOperationName {
            get {
                return this._WorkflowOperationName;
            }
            set {
                if ((_WorkflowOperationName != value)) {
                    this._WorkflowOperationName = value;
                    this.OnPropertyChanged("WorkflowOperationName");
                }
            }
        }

        /// <summary>
        /// There are no comments for Title in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string Title {
            get {
                return this._Title;
            }
            set {
                if ((_Title != value)) {
                    this._Title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// There are no comments for Label in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string Label {
            get {
                return this._Label;
            }
            set {
                if ((_Label != value)) {
                    this._Label = value;
                    this.OnPropertyChanged("Label");
                }
            }
        }

        /// <summary>
        /// There are no comments for ShowConfirmation in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public bool ShowConfirmation {
            get {
                return this._ShowConfirmation;
            }
            set {
                if ((_ShowConfirmation != value)) {
                    this._ShowConfirmation = value;
                    this.OnPropertyChanged("ShowConfirmation");
                }
            }
        }

        /// <summary>
        /// There are no comments for ControlInstances in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<ControlInstance> ControlInstances {
            get {
                return this._ControlInstances;
            }
            set {
                if ((value != null)) {
                    this._ControlInstances = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
