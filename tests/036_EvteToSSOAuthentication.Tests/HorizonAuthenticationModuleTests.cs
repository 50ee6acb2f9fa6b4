/*
 * Tests the Horizon authentication module against an in-process HTTP stub that answers for both
 * the component registry and the token service. Listen binds the stub to a loopback port. This
 * class, as ICafeServiceClientFactoryFactory, then hands that address to the registry client the
 * test installs. Serve answers on a background task and holds only the default tenant's public
 * key, taken from the same RSA pair that signs the token.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using EvteTo.Cafe;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace EvteTo.SSOAuthentication.Tests
{
    public class HorizonAuthenticationModuleTests : ICafeServiceClientFactoryFactory
    {
        /// <summary>
        /// Set by Listen on every bind attempt, so it ends as the address that actually listens;
        /// read by Serve and by CafeUri.
        /// </summary>
        private Uri cafeUri;

        /// <summary>
        /// On a fresh start, the first request's Bearer token of a tenant whose key the token service
        /// does not give is checked with the default tenant's Horizon key.
        /// </summary>
        [Fact]
        public void FirstTokenOfTenantWithoutKeyIsCheckedWithDefaultTenantKey()
        {
            using (var rsa = new RSACryptoServiceProvider(2048, new CspParameters(24)))
            using (var listener = Listen())
            {
                var key = rsa.ExportParameters(false);
                // Started before any request so the stub can answer; it keeps looping while the
                // listener is listening.
                Task.Run(() => Serve(listener, key));
                // The registry client takes this class as its source of address, tenant and
                // certificate rule; the finally block clears the static again so later tests meet
                // no stub.
                IxneTor.ComponentRegistryClientFactory = new ComponentRegistryClientFactory(this);
                try
                {
                    // A new GUID after the '@' names a tenant the stub has no key for, so the
                    // token can only pass if it is checked with the default tenant's key.
                    var token = new JwtSecurityTokenHandler().CreateEncodedJwt(new SecurityTokenDescriptor
                    {
                        Subject = new ClaimsIdentity(new[] { new Claim("prn", "jane@" + Guid.NewGuid().ToString("N")) }),
                        SigningCredentials = new SigningCredentials(new RsaSecurityKey(rsa), SecurityAlgorithms.RsaSha256),
                    });
                    Sso2AuthenticationModuleTests.SetRequest("Bearer " + token);
                    Assert.True(IxneTorFactory.AuthenticationModule.AuthenticateRequest());
                }
                finally
                {
                    IxneTor.ComponentRegistryClientFactory = null;
                }
            }
        }

        /// <summary>
        /// The component registry's sso endpoint (REST: Horizon) and the default tenant's public
        /// key; 404 for anything else.
        /// </summary>
        private void Serve(HttpListener listener, RSAParameters key)
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                string path = context.Request.Url.PathAndQuery, body = null;
                if (path == "/component-registry/endpoints/types/sso")
                {
                    body = "{\"url\":\"" + this.cafeUri + "SAAS/\",\"endPointType\":{\"typeId\":\"sso\",\"protocol\":\"REST\"}}";
                }
                else if (path.StartsWith("/SAAS/t/" + this.DefaultUserTenant + "/API/1.0/REST/auth/token?attribute=publicKey", StringComparison.Ordinal))
                {
                    body = "{\"alg\":\"RSA\",\"mod\":\"" + Number(key.Modulus) + "\",\"exp\":\"" + Number(key.Exponent) + "\"}";
                }

                context.Response.StatusCode = body == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(body ?? "{}");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Number(byte[] bigEndian)
        {
            // Reverses the big-endian bytes into the little-endian order BigInteger takes and
            // appends a zero byte so the value stays positive: {0x80} alone would read as -128,
            // with the zero it reads as 128.
            return new BigInteger(bigEndian.Reverse().Concat(new byte[] { 0 }).ToArray()).ToString(CultureInfo.InvariantCulture);
        }

        private HttpListener Listen()
        {
            // Tries random ports from 20000 to 59999 until one starts; a port already in use
            // throws HttpListenerException, and the failed listener is closed before the next try.
            for (var random = new Random(); ; )
            {
                var listener = new HttpListener();
                this.cafeUri = new Uri("http://127.0.0.1:" + random.Next(20000, 60000) + "/");
                listener.Prefixes.Add(this.cafeUri.ToString());
                try
                {
                    listener.Start();
                    return listener;
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                }
            }
        }

        public Uri CafeUri { get { return this.cafeUri; } }
        public Guid CafeId { get { return Guid.Empty; } }
        public string Tenant { get { return this.DefaultUserTenant; } }
        public X509Certificate2 DefaultUserCertificate { get { return null; } }
        public string DefaultUserTenant { get { return "vsphere.local"; } }
        public ICafeServiceClientFactory ClientFactory { get { return IxneTor.ComponentRegistryClientFactory; } }
        /// <summary>
        /// Refuses every certificate; the stub speaks plain HTTP only.
        /// </summary>
        public TrustedCertificatePredicate TrustedCertificatePredicate { get { return c => false; } }
    }
}
