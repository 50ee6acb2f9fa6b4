/*
 * Tests creating or finding the certificate for an HTTPS binding, which writes into the
 * LocalMachine stores, and the rewriting of the management endpoint address.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using EvteTo.Cafe.Client;
using Xunit;

namespace EvteTo.Cafe.Client.Tests
{
    public class HttpsBindingConfigTests
    {
        [Fact]
        public void CertificateForTheAddressNamesItsHostsAndIsReusedOnTheNextCall()
        {
            var created = HttpsBindingConfig.FindOrCreateCert("127.0.0.1");
            try
            {
                Assert.Equal("CN=127.0.0.1", created.Subject);
                // The reverse lookup of the loopback address gives "localhost" as the second name.
                var alternativeNames = Encoding.UTF8.GetString(created.Extensions["2.5.29.17"].RawData);
                Assert.Contains("localhost", alternativeNames);

                var found = HttpsBindingConfig.FindOrCreateCert("127.0.0.1");
                // The second call must find the stored certificate again rather than create a new
                // one.
                Assert.Equal(created.Thumbprint, found.Thumbprint);
            }
            finally
            {
                // Removes every copy with that thumbprint from TrustedPeople and My, so later runs
                // start without it; opening LocalMachine stores for writing needs administrator
                // rights.
                foreach (var storeName in new[] { StoreName.TrustedPeople, StoreName.My })
                {
                    var store = new X509Store(storeName, StoreLocation.LocalMachine);
                    store.Open(OpenFlags.ReadWrite);
                    foreach (var cert in store.Certificates.Find(X509FindType.FindByThumbprint, created.Thumbprint, false))
                    {
                        store.Remove(cert);
                    }

                    store.Close();
                }
            }
        }

        [Fact]
        public void HttpManagementEndpointAddressBecomesHttpsOnItsDefaultPort()
        {
            Assert.Equal(443, Registration.ConstructManagementEndpointUri("http://vra.example.test").Port);
            // With no port the result uses 443; a port given in the address, here 5480, is kept.
            Assert.Equal(5480, Registration.ConstructManagementEndpointUri("http://vra.example.test:5480").Port);
        }
    }
}
