namespace WellaNor.Repository.RepositoryModel {
    using System.Data.Services.Client;
    using System.Data.Services.Common;
    using System.Collections.ObjectModel;
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Serializable()]
    public class WorkflowInstance : object, global::System.ComponentModel.INotifyPropertyChanged
    {
        private int _Id;
        
        private string _TriggeringUser;
        
        private short _ExecutionState;
        
        private System.DateTime _CreatedDatetime;
        
        private System.Nullable<System.DateTime> _ClaimedDatetime;
        
        private System.Nullable<System.Guid> _DEMSessionId;
        
        private System.Collections.ObjectModel.Collection<WorkflowInstanceArgument> _WorkflowInstanceArguments = new System.Collections.ObjectModel.Collection<WorkflowInstanceArgument>();
        
        private System.Collections.ObjectModel.Collection<Skill> _Skills = new System.Collections.ObjectModel.Collection<Skill>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TriggeringUser {
            get {
                return this._TriggeringUser;
            }
            set {
                if ((this._TriggeringUser != value)) {
                    this._TriggeringUser = value;
                    this.OnPropertyChanged("TriggeringUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short ExecutionState {
            get {
                return this._ExecutionState;
            }
            set {
                if ((this._ExecutionState != value)) {
                    this._ExecutionState = value;
                    this.OnPropertyChanged("ExecutionState");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreatedDatetime {
            get {
                return this._CreatedDatetime;
            }
            set {
                if ((this._CreatedDatetime != value)) {
                    this._CreatedDatetime = value;
                    this.OnPropertyChanged("CreatedDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ClaimedDatetime {
            get {
                return this._ClaimedDatetime;
            }
            set {
                if ((this._ClaimedDatetime != value)) {
                    this._ClaimedDatetime = value;
                    this.OnPropertyChanged("ClaimedDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> DEMSessionId {
            get {
                return this._DEMSessionId;
            }
            set {
                if ((this._DEMSessionId != value)) {
                    this._DEMSessionId = value;
                    this.OnPropertyChanged("DEMSessionId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DEM DEM {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowHistoryResult WorkflowHistoryResult {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowInstanceArgument> WorkflowInstanceArguments {
            get {
                return this._WorkflowInstanceArguments;
            }
            set {
                if ((value != null)) {
                    this._WorkflowInstanceArguments = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<Skill> Skills {
            get {
                return this._Skills;
            }
            set {
                if ((value != null)) {
                    this._Skills = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowSchedule WorkflowSchedule {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowDefinition WorkflowDefinition {
            get;
            set;
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Serializable()]
    public class WorkflowSchedule : object, global::System.ComponentModel.INotifyPropertyChanged
    {
        private int _Id;
        
        private string _Name;
        
        private string _Description;
        
        private System.Nullable<System.DateTime> _NextRunDatetime;
        
        private System.Nullable<System.DateTime> _LastRunDatetime;
        
        private System.Nullable<System.DateTime> _LastSuccessfulRunDatetime;
        
        private System.Nullable<System.DateTime> _StartDatetime;
        
        private System.Nullable<int> _TimeOfDay;
        
        private System.Nullable<short> _DayOfWeek;
        
        private System.Nullable<short> _OccurrenceOfMonth;
        
        private System.Nullable<int> _IntervalMinutes;
        
        private bool _IsActive;
        
        private bool _IsSystemGenerated;
        
        private string _TriggeringUser;
        
        private System.Collections.ObjectModel.Collection<WorkflowScheduleArgument> _WorkflowScheduleArguments = new System.Collections.ObjectModel.Collection<WorkflowScheduleArgument>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this._Description;
            }
            set {
                if ((this._Description != value)) {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> NextRunDatetime {
            get {
                return this._NextRunDatetime;
            }
            set {
                if ((this._NextRunDatetime != value)) {
                    this._NextRunDatetime = value;
                    this.OnPropertyChanged("NextRunDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastRunDatetime {
            get {
                return this._LastRunDatetime;
            }
            set {
                if ((this._LastRunDatetime != value)) {
                    this._LastRunDatetime = value;
                    this.OnPropertyChanged("LastRunDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastSuccessfulRunDatetime {
            get {
                return this._LastSuccessfulRunDatetime;
            }
            set {
                if ((this._LastSuccessfulRunDatetime != value)) {
                    this._LastSuccessfulRunDatetime = value;
                    this.OnPropertyChanged("LastSuccessfulRunDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> StartDatetime {
            get {
                return this._StartDatetime;
            }
            set {
                if ((this._StartDatetime != value)) {
                    this._StartDatetime = value;
                    this.OnPropertyChanged("StartDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> TimeOfDay {
            get {
                return this._TimeOfDay;
            }
            set {
                if ((this._TimeOfDay != value)) {
                    this._TimeOfDay = value;
                    this.OnPropertyChanged("TimeOfDay");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<short> DayOfWeek {
            get {
                return this._DayOfWeek;
            }
            set {
                if ((this._DayOfWeek != value)) {
                    this._DayOfWeek = value;
                    this.OnPropertyChanged("DayOfWeek");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<short> OccurrenceOfMonth {
            get {
                return this._OccurrenceOfMonth;
            }
            set {
                if ((this._OccurrenceOfMonth != value)) {
                    this._OccurrenceOfMonth = value;
                    this.OnPropertyChanged("OccurrenceOfMonth");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> IntervalMinutes {
            get {
                return this._IntervalMinutes;
            }
            set {
                if ((this._IntervalMinutes != value)) {
                    this._IntervalMinutes = value;
                    this.OnPropertyChanged("IntervalMinutes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsActive {
            get {
                return this._IsActive;
            }
            set {
                if ((this._IsActive != value)) {
                    this._IsActive = value;
                    this.OnPropertyChanged("IsActive");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsSystemGenerated {
            get {
                return this._IsSystemGenerated;
            }
            set {
                if ((this._IsSystemGenerated != value)) {
                    this._IsSystemGenerated = value;
                    this.OnPropertyChanged("IsSystemGenerated");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TriggeringUser {
            get {
                return this._TriggeringUser;
            }
            set {
                if ((this._TriggeringUser != value)) {
                    this._TriggeringUser = value;
                    this.OnPropertyChanged("TriggeringUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowInstance WorkflowInstance {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowDefinition WorkflowDefinition {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowScheduleArgument> WorkflowScheduleArguments {
            get {
                return this._WorkflowScheduleArguments;
            }
            set {
                if ((value != null)) {
                    this._WorkflowScheduleArguments = value;
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Serializable()]
    public class WorkflowDefinition : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private string _Description;
        
        private string _XamlDefinition;
        
        private bool _IsRunOneOnly;
        
        private bool _IsProtected;
        
        private int _Revision;
        
        private System.DateTime _CreatedDatetime;

        private System.Collections.ObjectModel.Collection<EntityEventDefinition> _EntityEventDefinitions = new System.Collections.ObjectModel.Collection<EntityEventDefinition>();
        
        private System.Collections.ObjectModel.Collection<WorkflowInstance> _WorkflowInstances = new System.Collections.ObjectModel.Collection<WorkflowInstance>();
        
        private System.Collections.ObjectModel.Collection<WorkflowSchedule> _WorkflowSchedules = new System.Collections.ObjectModel.Collection<WorkflowSchedule>();
        
        private System.Collections.ObjectModel.Collection<Skill> _Skills = new System.Collections.ObjectModel.Collection<Skill>();
        
        private System.Collections.ObjectModel.Collection<WorkflowDefinitionSkillExpression> _WorkflowDefinitionSkillExpressions = new System.Collections.ObjectModel.Collection<WorkflowDefinitionSkillExpression>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this._Description;
            }
            set {
                if ((this._Description != value)) {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XamlDefinition {
            get {
                return this._XamlDefinition;
            }
            set {
                if ((this._XamlDefinition != value)) {
                    this._XamlDefinition = value;
                    this.OnPropertyChanged("XamlDefinition");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRunOneOnly {
            get {
                return this._IsRunOneOnly;
            }
            set {
                if ((this._IsRunOneOnly != value)) {
                    this._IsRunOneOnly = value;
                    this.OnPropertyChanged("IsRunOneOnly");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsProtected {
            get {
                return this._IsProtected;
            }
            set {
                if ((this._IsProtected != value)) {
                    this._IsProtected = value;
                    this.OnPropertyChanged("IsProtected");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Revision {
            get {
                return this._Revision;
            }
            set {
                if ((this._Revision != value)) {
                    this._Revision = value;
                    this.OnPropertyChanged("Revision");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreatedDatetime {
            get {
                return this._CreatedDatetime;
            }
            set {
                if ((this._CreatedDatetime != value)) {
                    this._CreatedDatetime = value;
                    this.OnPropertyChanged("CreatedDatetime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<EntityEventDefinition> EntityEventDefinitions {
            get {
                return this._EntityEventDefinitions;
            }
            set {
                if ((value != null)) {
                    this._EntityEventDefinitions = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowInstance> WorkflowInstances {
            get {
                return this._WorkflowInstances;
            }
            set {
                if ((value != null)) {
                    this._WorkflowInstances = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowSchedule> WorkflowSchedules {
            get {
                return this._WorkflowSchedules;
            }
            set {
                if ((value != null)) {
                    this._WorkflowSchedules = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<Skill> Skills {
            get {
                return this._Skills;
            }
            set {
                if ((value != null)) {
                    this._Skills = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowDefinitionSkillExpression> WorkflowDefinitionSkillExpressions {
            get {
                return this._WorkflowDefinitionSkillExpressions;
            }
            set {
                if ((value != null)) {
                    this._WorkflowDefinitionSkillExpressions = value;
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Serializable()]
    public class WorkflowHistoryInstance : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private int _WorkflowInstanceId;
        
        private System.Nullable<int> _WorkflowScheduleId;
        
        private string _WorkflowScheduleName;
        
        private int _WorkflowDefinitionId;
        
        private string _WorkflowDefinitionName;
        
        private string _Skills;
        
        private string _TriggeringUser;
        
        private System.DateTime _CreatedDatetime;
        
        private string _WorkflowDefinitionXAML;
        
        private System.Collections.ObjectModel.Collection<WorkflowHistoryArgument> _WorkflowHistoryArguments = new System.Collections.ObjectModel.Collection<WorkflowHistoryArgument>();
        
        private System.Collections.ObjectModel.Collection<WorkflowHistoryResult> _WorkflowHistoryResults = new System.Collections.ObjectModel.Collection<WorkflowHistoryResult>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WorkflowInstanceId {
            get {
                return this._WorkflowInstanceId;
            }
            set {
                if ((this._WorkflowInstanceId != value)) {
                    this._WorkflowInstanceId = value;
                    this.OnPropertyChanged("WorkflowInstanceId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> WorkflowScheduleId {
            get {
                return this._WorkflowScheduleId;
            }
            set {
                if ((this._WorkflowScheduleId != value)) {
                    this._WorkflowScheduleId = value;
                    this.OnPropertyChanged("WorkflowScheduleId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WorkflowScheduleName {
            get {
                return this._WorkflowScheduleName;
            }
            set {
                if ((this._WorkflowScheduleName != value)) {
                    this._WorkflowScheduleName = value;
                    this.OnPropertyChanged("WorkflowScheduleName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WorkflowDefinitionId {
            get {
                return this._WorkflowDefinitionId;
            }
            set {
                if ((this._WorkflowDefinitionId != value)) {
                    this._WorkflowDefinitionId = value;
                    this.OnPropertyChanged("WorkflowDefinitionId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WorkflowDefinitionName {
            get {
                return this._WorkflowDefinitionName;
            }
            set {
                if ((this._WorkflowDefinitionName != value)) {
                    this._WorkflowDefinitionName = value;
                    this.OnPropertyChanged("WorkflowDefinitionName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Skills {
            get {
                return this._Skills;
            }
            set {
                if ((this._Skills != value)) {
                    this._Skills = value;
                    this.OnPropertyChanged("Skills");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TriggeringUser {
            get {
                return this._TriggeringUser;
            }
            set {
                if ((this._TriggeringUser != value)) {
                    this._TriggeringUser = value;
                    this.OnPropertyChanged("TriggeringUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreatedDatetime {
            get {
                return this._CreatedDatetime;
            }
            set {
                if ((this._CreatedDatetime != value)) {
                    this._CreatedDatetime = value;
                    this.OnPropertyChanged("CreatedDatetime");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WorkflowDefinitionXAML {
            get {
                return this._WorkflowDefinitionXAML;
            }
            set {
                if ((this._WorkflowDefinitionXAML != value)) {
                    this._WorkflowDefinitionXAML = value;
                    this.OnPropertyChanged("WorkflowDefinitionXAML");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowHistoryArgument> WorkflowHistoryArguments {
            get {
                return this._WorkflowHistoryArguments;
            }
            set {
                if ((value != null)) {
                    this._WorkflowHistoryArguments = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<WorkflowHistoryResult> WorkflowHistoryResults {
            get {
                return this._WorkflowHistoryResults;
            }
            set {
                if ((value != null)) {
                    this._WorkflowHistoryResults = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WorkflowHistoryLatestResultView WorkflowHistoryLatestResultView {
            get;
            set;
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [System.Serializable()]
    public class SkillGroup : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        private int _Id;
        
        private string _Name;
        
        private string _Description;

        private System.Collections.ObjectModel.Collection<Skill> _Skills = new System.Collections.ObjectModel.Collection<Skill>();
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((this._Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((this._Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this._Description;
            }
            set {
                if ((this._Description != value)) {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.Collection<Skill> Skills {
            get {
                return this._Skills;
            }
            set {
                if ((value != null)) {
                    this._Skills = value;
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
