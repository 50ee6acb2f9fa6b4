/*
 * Tests the identity clients against loopback servers that give only the answers each test needs.
 * The first test has an HttpListener answer a delete with 404 and expects an ApplicationException.
 * The second serves empty SOAP envelopes in a loop and requires a login plus three deletes to
 * finish within 20 seconds. The third runs a raw TLS server with a generated certificate, and the
 * token client accepts it only because the certificate's hash matches. Each test uses its own
 * constant port and closes its listener in finally, so a failed assertion still frees the port for
 * the next run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using EvteTo.Cafe.ComponentRegistryTypes;
using Xunit;

namespace EvteTo.Cafe.Tests
{
    public class IdentityClientTests
    {
        [Fact]
        public void HorizonDeleteThatTheServiceRefusesThrowsToTheCaller()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18120/");
            listener.Start();
            try
            {
                // The server task answers only the first request that arrives, with a bare 404 and
                // no body.
                Task.Run(() =>
                {
                    var context = listener.GetContext();
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                });
                using (var sts = new HorizonSecurityTokenServiceClient(new Endpoint { Uri = new Uri("http://127.0.0.1:18120/") }, c => true))
                using (var client = new HorizonAdminClient("admin", "secret", "tenant", sts, c => true))
                {
                    // The refused delete must come back to the caller as an ApplicationException;
                    // returning quietly fails the test.
                    Assert.Throws<ApplicationException>(() => client.DeleteLocalPrincipal("solution-user"));
                }
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public async Task SsoAdminCallsKeepGoingPastTheConnectionLimit()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18123/");
            listener.Start();
            try
            {
                // The task is discarded and answers every request with an empty SOAP body; once
                // the listener closes, GetContext throws and the loop ends.
                _ = Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        var body = Encoding.UTF8.GetBytes("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body/></soapenv:Envelope>");
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                // FixedTokenService hands over a token without any network, so only the admin
                // calls reach the listener.
                var client = new SSOAdminClient("admin", "secret", "tenant", new FixedTokenService(), c => true);

                // Makes four requests to the same host on a worker thread, so a call that blocks
                // waiting for a connection shows up as a timeout instead of hanging the test.
                var calls = Task.Run(() =>
                {
                    client.Login();
                    for (var i = 0; i < 3; i++)
                    {
                        client.DeleteLocalPrincipal("solution-user-" + i);
                    }
                });

                // WhenAny returns whichever task ends first, so the assertion fails when the
                // 20-second delay wins.
                Assert.Same(calls, await Task.WhenAny(calls, Task.Delay(TimeSpan.FromSeconds(20))));
                // Awaiting the finished task rethrows any exception raised by the calls.
                await calls;
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void BearerTokenComesOverTlsFromAServerThePredicateTrusts()
        {
            var certificate = ManagementEndpointClientTests.CreateNodeCertificate();
            var listener = new TcpListener(IPAddress.Loopback, 18122);
            listener.Start();
            try
            {
                Task.Run(() =>
                {
                    // Accepts one connection and performs the server side of the TLS handshake
                    // with the generated certificate.
                    using (var socket = listener.AcceptTcpClient())
                    using (var tls = new SslStream(socket.GetStream()))
                    {
                        tls.AuthenticateAsServer(certificate);
                        var reader = new StreamReader(tls, Encoding.UTF8);
                        // Skips the request line and headers up to the blank line; the request
                        // body is never read.
                        while (reader.ReadLine() != string.Empty)
                        {
                        }

                        var body = Encoding.UTF8.GetBytes("<S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\"><S:Body><saml2:Assertion xmlns:saml2=\"urn:oasis:names:tc:SAML:2.0:assertion\" ID=\"a1\"/></S:Body></S:Envelope>");
                        // Content-Length and Connection: close tell the client where the response
                        // ends.
                        var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                        tls.Write(head, 0, head.Length);
                        tls.Write(body, 0, body.Length);
                    }
                });
                // The predicate accepts only a server certificate whose hash equals the generated
                // one, so the handshake passes only against this test's server.
                var sts = new SSO2SecurityTokenServiceClient(new Endpoint { Uri = new Uri("https://127.0.0.1:18122/sts/STSService/") }, c => c.GetCertHashString() == certificate.GetCertHashString());

                var context = sts.RequestBearerToken("tenant", "admin", "secret");

                // The token must carry the assertion the server sent, identified by its ID a1.
                Assert.Contains("a1", context.Token);
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Stands in for a token service: any credentials get the same bearer assertion, and both
        /// holder-of-key requests throw NotSupportedException. Uri names the second test's
        /// listener.
        /// </summary>
        private sealed class FixedTokenService : ISecurityTokenServiceClient
        {
            public Endpoint Endpoint { get; set; } = new Endpoint();

            public Uri Uri => new Uri("http://127.0.0.1:18123/");

            public SecurityContext RequestBearerToken(string tenant, string userName, string password) => new SecurityContext(tenant, "<saml2:Assertion xmlns:saml2=\"urn:oasis:names:tc:SAML:2.0:assertion\"/>");

            public Task<SecurityContext> RequestHolderOfKeyTokenAsync(string tenant, X509Certificate2 certificate) => throw new NotSupportedException();

            public Task<SecurityContext> RequestHolderOfKeyTokenFromCredentialsAsync(string tenant, string userName, string password, X509Certificate2 certificate) => throw new NotSupportedException();
        }
    }
}
