/*
 * Defines one begin-to-end span of IPv4 addresses, stored as strings, inside a static network
 * profile.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class StaticIPv4Range : VrmEntity {

        [DataMember()]
        public Guid StaticIPv4NetworkProfileID { get; set; }

        [DataMember()]
        public string BeginIPv4Address { get; set; }

        [DataMember()]
        public string EndIPv4Address { get; set; }

        [DataMember()]
        public DateTime CreatedDate { get; set; }

        [DataMember()]
        public DateTime LastModifiedDate { get; set; }
        
        private StaticIPv4NetworkProfile staticIPV4NetworkProfile;
        
        public StaticIPv4NetworkProfile StaticIPv4NetworkProfile {
            get { return staticIPV4NetworkProfile; }
            set {
                staticIPV4NetworkProfile = value;
                // Assigning a profile copies its ID into StaticIPv4NetworkProfileID; assigning
                // null keeps the old ID. The object link has no DataMember, so only the ID goes
                // through data-contract serialization.
                if (value != null) {
                    StaticIPv4NetworkProfileID = value.ID;
                }
            }
        }    
    }
}
