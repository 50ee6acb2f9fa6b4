/*
 * Security grouping types. SecurityInfo names one group and lists its task strings.
 * ApplicationSecurityInfo holds application-wide tasks plus a list of SecurityInfo groups.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class SecurityInfo
    {
        private string name;

        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }




        /// <summary>
        /// Initialized at declaration, so a newly constructed object never returns null.
        /// DataContractSerializer skips field initializers when deserializing, so after a round
        /// trip the list is whatever the payload held.
        /// </summary>
        private List<string> tasks = new List<string>();

        /// <summary>
        /// The getter hands out the live list, so callers add tasks in place.
        /// </summary>
        [DataMember]
        public List<string> Tasks
        {
            get { return this.tasks; }
            set { this.tasks = value; }
        }
    }
    
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class ApplicationSecurityInfo
    {
        

        [DataMember]
        public List<string> ApplicationTasks
        {
            get { return this.applicationTasks; }
            set { this.applicationTasks = value; }
        }

        private List<string> applicationTasks = new List<string>();

        [DataMember]
        public List<SecurityInfo> Groups
        {
            get { return this.groups; }
            set { this.groups = value; }
        }

        private List<SecurityInfo> groups = new List<SecurityInfo>();
    }
}
