/*
 * Serializable log entry for a group: its GroupBase, a UserLogType category, the message text and
 * a timestamp. All four are plain field-backed data members with no checks.
 */
using System;

using System.Runtime.Serialization;
using WellaNor.Common.Enums;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class UserLog
    {
        
        private GroupBase group;

        [DataMember]

        public GroupBase Group
        {
            get { return group; }
            set { group = value; }
        }

        private UserLogType type;

        [DataMember]
        public UserLogType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        private string message;

        [DataMember]
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        /// <summary>
        /// DateTime defaults to DateTime.MinValue when it is never set. Its Kind is kept as given,
        /// with no conversion to UTC here.
        /// </summary>
        private DateTime timestamp;

        [DataMember]
        public DateTime Timestamp
        {
            get { return this.timestamp; }
            set { this.timestamp = value; }
        }
    }
}
