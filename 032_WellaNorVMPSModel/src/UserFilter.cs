/*
 * Stores a saved filter for a named data source: the expression text, column layout, excluded keys
 * and timestamps. A filter either belongs to a user or is built in. ExclusionKeys stays null until
 * set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class UserFilter : VrmEntityBase {

        public UserFilter() {
        }

        [DataMember()]
        public string DataSourceName { get; set; }
        [DataMember()]
        public string UserName { get; set; }
        [DataMember()]
        public String ColumnLayout { get; set; }
        public bool IsBuiltIn {
            get {
                // A filter with no user name counts as built-in. The value is computed rather than
                // serialized, so it always follows UserName.
                return UserName == null;
            }
        }
        [DataMember()]
        public String FilterExpression { get; set; }
        [DataMember()]
        public DateTime CreatedTime { get; set; }
        [DataMember()]
        public DateTime ModifiedTime { get; set; }
        [DataMember()]
        public Boolean AutoAdjustDateValues { get; set; }
        [DataMember()]
        public HashSet<String> ExclusionKeys { get; set; }
    }
}
