/*
 * Two small messages about an existing request. RequestNotify carries the request ID, group name
 * and administrator email for a notification. RequestUpdate pairs a request ID with a line of
 * information. Their properties only pass values through.
 */
using System;
using System.Runtime.Serialization;
using WellaNor.VMPS.Model;
using WellaNor.Common;
using WellaNor.Common.Enums;

namespace WellaNor.VMPS.Model
{
    [Serializable()]
    [DataContractAttribute(Namespace = "http://WellaNor.VMPS.Model")]
    public class RequestNotify

    {
        /// <summary>
        /// Backing fields read and written only by the matching properties below.
        /// </summary>
        private string groupname;

        private string adminEmail;

        private Guid requestID;

        [DataMember]
        public Guid RequestID
        {
            get
            {
                return this.requestID;
            }
            set
            {
                this.requestID = value;
            }
        }

        [DataMember]
        public string GroupName
        {
            get
            {
                return this.groupname;
            }
            set
            {
                this.groupname = value;
            }
        }

        [DataMember]
        public string AdministratorEmail
        {
            get
            {
                return this.adminEmail;
            }
            set
            {
                this.adminEmail = value;
            }
        }
    }

    [Serializable()]
    [DataContractAttribute(Namespace = "http://WellaNor.VMPS.Model")]
    public class RequestUpdate

    {
        [DataMember]
        public Guid RequestID { get; set; }
        [DataMember]
        public string Information { get; set; }
    }
}
