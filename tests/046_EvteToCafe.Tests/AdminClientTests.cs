using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using EvteTo.Cafe.ComponentRegistryTypes;
using Xunit;

namespace EvteTo.Cafe.Tests
{
    public class AdminClientTests
    {
        [Fact]
        public void HorizonDeleteThatTheServiceRefusesThrowsToTheCaller()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18120/");
            listener.Start();
            try
            {
                Task.Run(() =>
                {
                    var context = listener.GetContext();
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                });
                using (var sts = new HorizonSecurityTokenServiceClient(new Endpoint { Uri = new Uri("http://127.0.0.1:18120/") }, c => true))
                using (var client = new HorizonAdminClient("admin", "secret", "tenant", sts, c => true))
                {
                    Assert.Throws<ApplicationException>(() => client.DeleteLocalPrincipal("solution-user"));
                }
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void SsoAdminCallsKeepGoingPastTheConnectionLimit()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18123/");
            listener.Start();
            try
            {
                Task.Run(() =>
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
                var client = new SSOAdminClient("admin", "secret", "tenant", new FixedTokenService(), c => true);

                var calls = Task.Run(() =>
                {
                    client.Login();
                    for (var i = 0; i < 3; i++)
                    {
                        client.DeleteLocalPrincipal("solution-user-" + i);
                    }
                });

                Assert.True(calls.Wait(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                listener.Close();
            }
        }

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
