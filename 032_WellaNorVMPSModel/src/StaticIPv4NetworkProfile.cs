/*
 * Holds the static IPv4 settings for a network as plain strings: subnet mask, gateway, DNS and
 * WINS servers, and DNS suffixes. It also holds the address ranges taken from the network. Nothing
 * here parses or checks the address text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class StaticIPv4NetworkProfile : VrmEntity {
        [DataMember()]
        public string SubnetMaskIPv4 { get; set; }
        [DataMember()]
        public string GatewayIPv4Address { get; set; }
        [DataMember()]
        public string PrimaryDnsIPv4Address { get; set; }
        [DataMember()]
        public string SecondaryDnsIPv4Address { get; set; }
        [DataMember()]
        public string DnsSuffix { get; set; }
        [DataMember()]
        public string DnsSearchSuffix { get; set; }
        [DataMember()]
        public string PrimaryWinsIPv4Address { get; set; }
        [DataMember()]
        public string SecondaryWinsIPv4Address { get; set; }
        /// <summary>
        /// Null until assigned. Each range points back to its profile through
        /// StaticIPv4NetworkProfileID.
        /// </summary>
        [DataMember()]
        public List<StaticIPv4Range> IPv4Ranges { get; set; }
        [DataMember()]
        public DateTime CreatedDate { get; set; }
        [DataMember()]
        public DateTime LastModifiedDate { get; set; }
    }
}
