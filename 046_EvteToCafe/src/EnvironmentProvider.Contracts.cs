#if !REFERERENCE_STC_NO_COMPILE
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using EvteTo.Cafe.GenericRestClient;

namespace EvteTo.Cafe {
    public class ManagementEndpointSecurityContext
    {
        public ManagementEndpointSecurityContext(string nodeId,
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            this.NodeId = nodeId;
            this.Certificate = certificate;
        }

        public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; private set; }

        public string NodeId { get; private set; }
    }
}
#endif
