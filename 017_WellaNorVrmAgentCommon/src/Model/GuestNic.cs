using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Guest NIC model class.
    /// </summary>
    [Serializable]
    public class GuestNic
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the network.
        /// </summary>
        /// <value>
        /// The name of the network.
        /// </value>
        public string NetworkName { get; set; }
        
        /// <summary>
        /// Gets or sets the mac address.
        /// </summary>
        /// <value>
        /// The mac address.
        /// </value>
        public string MacAddress { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the mac address.
        /// </summary>
        /// <value>
        /// The type of the mac address.
        /// </value>
        public string MacAddressType { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the nic.
        /// </summary>
        /// <value>
        /// The type of the nic.
        /// </value>
        public object NicType { get; set; }
        
        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
        public string IpAddress { get; set; }
        
        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        /// <value>
        /// The subnet mask.
        /// </value>
        public string SubnetMask { get; set; }
        
        /// <summary>
        /// Gets or sets the gateway.
        /// </summary>
        /// <value>
        /// The gateway.
        /// </value>
        public string Gateway { get; set; }
        
        /// <summary>
        /// Gets or sets the DNS suffix.
        /// </summary>
        /// <value>
        /// The DNS suffix.
        /// </value>
        public string DnsSuffix { get; set; }
        
        /// <summary>
        /// Gets or sets the DNS search suffixes.
        /// </summary>
        /// <value>
        /// The DNS search suffixes.
        /// </value>
        public List<string> DnsSearchSuffixes { get; set; }
        
        /// <summary>
        /// Gets or sets the primary DNS.
        /// </summary>
        /// <value>
        /// The primary DNS.
        /// </value>
        public string PrimaryDns { get; set; }
        
        /// <summary>
        /// Gets or sets the secondary DNS.
        /// </summary>
        /// <value>
        /// The secondary DNS.
        /// </value>
        public string SecondaryDns { get; set; }
        
        /// <summary>
        /// Gets or sets the primary WINS.
        /// </summary>
        /// <value>
        /// The primary WINS.
        /// </value>
        public string PrimaryWins { get; set; }
        
        /// <summary>
        /// Gets or sets the secondary WINS.
        /// </summary>
        /// <value>
        /// The secondary WINS.
        /// </value>
        public string SecondaryWins { get; set; }
    }
}
