#if !REFERERENCE_STC_NO_COMPILE
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using EvteTo.Cafe.GenericRestClient;

namespace EvteTo.Cafe.ManagementEndpointTypes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Node info types")]
    public class NodeInfo
    {
        [JsonProperty(PropertyName = "nodeId", Required = Required.AllowNull)]
        public string Id { get; set; }
        
        [JsonProperty(PropertyName = "nodeType", NullValueHandling = NullValueHandling.Ignore),
        JsonConverter(typeof(JsonEnumConverter))]
        public NodeType NodeType { get; set; }

        [JsonProperty(PropertyName = "nodeHost", NullValueHandling = NullValueHandling.Ignore)]
        public string HostName { get; set; }

        [JsonProperty(PropertyName = "nodeCert", NullValueHandling = NullValueHandling.Ignore)]
        public string CertificatePublicKey { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Node info types")]
    public class NodeInfoCollection : List<NodeInfo> { }
}
#endif
