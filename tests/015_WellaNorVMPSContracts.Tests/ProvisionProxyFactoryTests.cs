/*
 * Hosts RecordingProvision as a WCF IProvision service on a free loopback port. The client is
 * built through ProvisionProxyFactory in a separate AppDomain whose configuration file names that
 * port. ProvisionClient runs inside that domain and is reached through a MarshalByRefObject proxy.
 * It returns the response's Name, while the single service instance records what arrived. The
 * finally closes the host, unloads the domain and deletes the temporary configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using WellaNor.VMPS.Contracts.Proxies;
using WellaNor.VMPS.Model;
using Xunit;

namespace WellaNor.VMPS.Contracts.Tests
{
    public class ProvisionProxyFactoryTests
    {
        [Fact]
        public void FactoryProxyCallsTheConfiguredProvisionService()
        {
            // One instance goes to ServiceHost, which InstanceContextMode.Single allows, so the
            // test can read Received after the call.
            var service = new RecordingProvision();
            ServiceHost host = null;
            string address = null;
            // The probed port is free only until it is released: another process may take it first.
            for (int attempt = 0; host == null; attempt++)
            {
                // Port 0 lets the operating system pick a free port. It is released before
                // ServiceHost opens on the same number.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                address = "http://127.0.0.1:" + port + "/Provision";
                var candidate = new ServiceHost(service);
                candidate.AddServiceEndpoint(typeof(IProvision), new BasicHttpBinding(), address);
                // Only socket or address-in-use errors on attempts 0 to 4 are retried. A sixth
                // failure, or any other error, ends the test.
                try
                {
                    candidate.Open();
                    host = candidate;
                }
                catch (Exception e) when (attempt < 5 && (e is SocketException || e is AddressAlreadyInUseException))
                {
                    // Abort is used rather than Close, since a host that failed to open is faulted
                    // and Close on it would throw.
                    candidate.Abort();
                }
            }

            // The factory takes its endpoint from the application configuration, so the client runs in
            // an application domain whose configuration names the port chosen here.
            string configFile = Path.GetTempFileName();
            // The contract must be the full name of IProvision and the binding must match the
            // host's BasicHttpBinding. Otherwise the factory's endpoint would not fit the service.
            File.WriteAllText(configFile,
                "<configuration><system.serviceModel><client><endpoint address=\"" + address + "\""
                + " binding=\"basicHttpBinding\" contract=\"WellaNor.VMPS.Contracts.IProvision\" />"
                + "</client></system.serviceModel></configuration>");
            // ApplicationBase stays the current one, so the new domain can load this test assembly
            // and its references.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile,
            };
            AppDomain clientDomain = AppDomain.CreateDomain("ProvisionClient", null, setup);

            try
            {
                // The object is created in clientDomain and only a proxy comes back, so
                // RequestMachine runs under the temporary configuration.
                var client = (ProvisionClient)clientDomain.CreateInstanceAndUnwrap(
                    typeof(ProvisionClient).Assembly.FullName, typeof(ProvisionClient).FullName);

                Assert.Equal("vm-042", client.RequestMachine("alice", "VirtualMachine.CPU.Count", "2", "test"));
                // Received joins the user, the first property and the reason with "|". This shows
                // that each value crossed the wire intact.
                Assert.Equal("alice|VirtualMachine.CPU.Count=2|test", service.Received);
            }
            finally
            {
                host.Close();
                AppDomain.Unload(clientDomain);
                File.Delete(configFile);
            }
        }

        /// <summary>
        /// Deriving from MarshalByRefObject makes calls from the test domain run inside
        /// clientDomain instead of on a copy.
        /// </summary>
        public class ProvisionClient : MarshalByRefObject
        {
            public string RequestMachine(string user, string propertyName, string propertyValue, string reason)
            {
                ProvisionProxy proxy = new ProvisionProxyFactory().CreateProvisionProxy();
                // The template and group ids are fresh GUIDs, because RecordingProvision does not
                // read them.
                VirtualMachineResponse response = proxy.RequestVirtualMachine(new IdentityToken(user, null), Guid.NewGuid(),
                    Guid.NewGuid(), new List<NameValue> { new NameValue(propertyName, propertyValue) }, reason);
                proxy.Close();
                return response.Name;
            }
        }

        /// <summary>
        /// Single instance mode lets ServiceHost take the existing object, so every call lands on
        /// the instance the test holds.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class RecordingProvision : IProvision
        {
            /// <summary>
            /// Written on a service thread during the call and read by the test after the reply has
            /// returned.
            /// </summary>
            public string Received;

            public VirtualMachineResponse RequestVirtualMachine(IdentityToken securityToken, Guid virtualMachineTemplateID,
                Guid groupID, List<NameValue> properties, string reasonForRequest)
            {
                // Reads only properties[0], so the test always sends exactly one property.
                Received = securityToken.User + "|" + properties[0].Name + "=" + properties[0].Value + "|" + reasonForRequest;
                return new VirtualMachineResponse { Name = "vm-042" };
            }

            /// <summary>
            /// The remaining operations only satisfy IProvision, and the test calls none of them.
            /// </summary>
            public void NotifyGroupAdminOfLeaseExtensionRequest(IdentityToken securityToken, LeaseExtension request) { }
            public void RegisterExistingVirtualMachine(IdentityToken securityToken, Guid virtualMachineID, Guid hostReservationID, Guid hostStorageReservationID, Guid virtualMachineTemplateID, string owner) { }
            public void AcceptVirtualMachineRequest(IdentityToken securityToken, List<RequestUpdate> requests) { }
            public void AcceptLeaseExtensionRequests(IdentityToken securityToken, List<LeaseUpdate> requests) { }
            public void RejectVirtualMachineRequest(IdentityToken securityToken, List<RequestUpdate> requests) { }
            public void RejectLeaseExtensionRequests(IdentityToken securityToken, List<LeaseUpdate> requests) { }
            public void TriggerUpdateMachineNotesEvents(IdentityToken identityToken, Guid machineId) { }
            public void TriggerUpdateMachineOwnerEvents(IdentityToken identityToken, Guid machineId) { }
            public void FireVirtualMachineEvent(IdentityToken identityToken, Guid virtualMachineID, string eventName, object data) { }
            public void FireReclamationRequestEvent(IdentityToken identityToken, Guid requestID, string eventName, object data) { }
            public void SubmitReclamationRequest(IdentityToken securityToken, ReclamationRequest request) { }
            public bool SubmitVirtualMachineRequests(IdentityToken identityToken, Guid templateID, Guid groupID, PropertyList properties, string reasonForRequest, List<string> usernames, int vmsPerUser) { return true; }
        }
    }
}
