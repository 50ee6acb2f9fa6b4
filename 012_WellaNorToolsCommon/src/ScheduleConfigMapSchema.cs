namespace WellaNor.Tools.Common {
    using System;
    using System.Xml.Serialization;

    // Classes for Schemas/ScheduleConfig.xsd (xsd.exe style); the day-of-week enums are in
    // WorkflowScheduleMapSchema.cs.

    /// <remarks/>
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/")]
    [XmlRootAttribute(Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/", IsNullable=false)]
    public partial class scheduleConfig {
        /// <remarks/>
        [XmlElementAttribute("scheduleWorkflow")]
        public scheduleConfigScheduleWorkflow[] scheduleWorkflow { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string version { get; set; }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/")]
    public partial class scheduleConfigScheduleWorkflow {
        /// <remarks/>
        [XmlElementAttribute("onceSchedule", typeof(scheduleConfigScheduleWorkflowOnceSchedule))]
        [XmlElementAttribute("recurringSchedule", typeof(scheduleConfigScheduleWorkflowRecurringSchedule))]
        [XmlElementAttribute("dailySchedule", typeof(scheduleConfigScheduleWorkflowDailySchedule))]
        [XmlElementAttribute("weeklySchedule", typeof(scheduleConfigScheduleWorkflowWeeklySchedule))]
        [XmlElementAttribute("monthlySchedule", typeof(scheduleConfigScheduleWorkflowMonthlySchedule))]
        public object Item { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string workflow { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string description { get; set; }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/")]
    public partial class scheduleConfigScheduleWorkflowOnceSchedule {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public DateTime dateTime { get; set; }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/")]
    public partial class scheduleConfigScheduleWorkflowRecurringSchedule {
        /// <remarks/>
        [XmlAttributeAttribute(DataType="time")]
        public DateTime interval { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public DateTime startDatetime { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool startDatetimeSpecified { get; set; }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/")]
    public partial class scheduleConfigScheduleWorkflowDailySchedule {
        /// <remarks/>
        [XmlAttributeAttribute(DataType="time")]
        public DateTime timeOfDay { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public DateTime startDatetime { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool startDatetimeSpecified { get; set; }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/")]
    public partial class scheduleConfigScheduleWorkflowWeeklySchedule {
        /// <remarks/>
        [XmlAttributeAttribute(DataType="time")]
        public DateTime timeOfDay { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public scheduleConfigScheduleWorkflowWeeklyScheduleDayOfWeek dayOfWeek { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public DateTime startDatetime { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool startDatetimeSpecified { get; set; }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.wellanor.com/schemas/2009/ScheduleConfig/")]
    public partial class scheduleConfigScheduleWorkflowMonthlySchedule {
        /// <remarks/>
        [XmlAttributeAttribute(DataType="time")]
        public DateTime timeOfDay { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public scheduleConfigScheduleWorkflowMonthlyScheduleDayOfWeek dayOfWeek { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute(DataType="integer")]
        public string occurrenceOfMonth { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public DateTime startDatetime { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool startDatetimeSpecified { get; set; }
    }
}
