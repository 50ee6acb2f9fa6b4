/*
 * Tests ManagementEndpointClient against a loopback HTTP server that demands Basic credentials,
 * records each authorized request and answers it through a per-test Respond delegate. The first
 * test fetches the next command, checks how wire fields map onto the command object, sends it back
 * and then checks the node-signed credentials on every recorded request. The second checks that an
 * error envelope becomes a JsonResponseException, and the third checks the upload query string
 * through a recording handler with no network at all. CreateNodeCertificate builds a throwaway
 * self-signed RSA certificate with its private key attached, and the identity tests use it too.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvteTo.Cafe;
using EvteTo.Cafe.ManagementEndpointTypes;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace EvteTo.Cafe.Tests
{
    public class ManagementEndpointClientTests
    {
        /// <summary>
        /// Serves as the certificate's common name, the key alias in the PKCS#12 store, the URL
        /// segment and the signed credential.
        /// </summary>
        private const string NodeId = "node-7";

        [Fact]
        public async Task AgentTakesNextCommandAndReportsItsStatusAsJsonWithSignedNodeCredentials()
        {
            var commandId = Guid.NewGuid();
            var certificate = CreateNodeCertificate();
            using (var server = new LoopbackServer())
            using (var client = new ManagementEndpointClient(server.BaseAddress, new ManagementEndpointSecurityContext(NodeId, certificate), c => true))
            {
                // Must be set before the client's first call, because Serve invokes it for every
                // authorized request. A GET gets the command JSON; any other method gets 204 with
                // no body.
                server.Respond = request => request.HttpMethod == "GET"
                    ? Tuple.Create(200, "{\"cmdId\":\"" + commandId + "\",\"cmdType\":\"restart-service\",\"nodeId\":\"" + NodeId + "\",\"cmdStatus\":\"QUEUED\",\"input\":{\"service\":\"vcac\"}}")
                    : Tuple.Create(204, (string)null);

                var command = await client.GetNextNodeCommandAsync(NodeId, CancellationToken.None);

                // Challenged requests without credentials are never recorded, so index 0 is the
                // first authorized request, the GET.
                Assert.Equal("/config/nodes/" + NodeId + "/commands/next-command", server.Requests.ToArray()[0].Path);
                Assert.Equal(commandId, command.Id);
                Assert.Equal("restart-service", command.CommandType);
                // The wire status QUEUED arrives as PendingAgent.
                Assert.Equal(CommandStatus.PendingAgent, command.Status);
                Assert.Equal("vcac", command.InputParameters["service"]);

                command.Status = CommandStatus.Finished;
                command.ResultMessage = "done";
                command.OutputParameters["exitCode"] = "0";
                // The server answers the PUT with 204 and no body, and the test expects false for
                // that.
                Assert.False(await client.CreateOrUpdateCommandAsync(command, CancellationToken.None));

                var put = server.Requests.ToArray()[1];
                Assert.Equal("PUT /config/commands/" + commandId, put.Method + " " + put.Path);
                var body = JObject.Parse(put.Body);
                Assert.Equal(commandId.ToString(), (string)body["cmdId"]);
                // Finished goes out on the wire as COMPLETED, and the result message and output
                // map go out as resultMsg and output.
                Assert.Equal("COMPLETED", (string)body["cmdStatus"]);
                Assert.Equal("done", (string)body["resultMsg"]);
                Assert.Equal("0", (string)body["output"]["exitCode"]);

                // Basic credentials: the node id (Base64 of its UTF-8) and its signature by the node certificate.
                foreach (var request in server.Requests)
                {
                    Assert.StartsWith("Basic ", request.Authorization);
                    // The header value after the six characters of "Basic " decodes to
                    // "id:signature". Both halves are Base64, which never contains a colon, so
                    // Split yields exactly two parts.
                    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(request.Authorization.Substring(6))).Split(':');
                    Assert.Equal(NodeId, Encoding.UTF8.GetString(Convert.FromBase64String(pair[0])));
                    // Verifies an RSA signature made with SHA-512 over the node id's UTF-8 bytes
                    // against the certificate's public key.
                    var publicKey = (RSACryptoServiceProvider)certificate.PublicKey.Key;
                    Assert.True(publicKey.VerifyData(Encoding.UTF8.GetBytes(NodeId), "SHA512", Convert.FromBase64String(pair[1])));
                }
            }
        }

        [Fact]
        public async Task ServiceErrorEnvelopeBecomesJsonResponseExceptionWithTheServiceErrors()
        {
            using (var server = new LoopbackServer())
            using (var client = new ManagementEndpointClient(server.BaseAddress, "admin", "secret", c => true))
            {
                // Every request, whatever its method, gets 409 with one entry in the errors array.
                server.Respond = request => Tuple.Create(409, "{\"errors\":[{\"code\":42001,\"message\":\"Command is already running\",\"moreInfoUrl\":\"http://help.example/42001\"}]}");

                var error = await Assert.ThrowsAsync<JsonResponseException>(() => client.GetCommandAsync(Guid.NewGuid(), CancellationToken.None));

                Assert.Equal(HttpStatusCode.Conflict, error.Response.StatusCode);
                Assert.Equal(42001, error.Errors[0].Code);
                // StartsWith is used because the exception message may carry more than the
                // service's own message.
                Assert.StartsWith("Command is already running", error.Message);
                // The error's moreInfoUrl comes back as the exception's HelpLink.
                Assert.Equal("http://help.example/42001", error.HelpLink);
            }
        }

        [Fact]
        public async Task UploadSendsTheWholeDestinationPath()
        {
            var handler = new RecordingHandler();
            // RecordingHandler answers 200 without any network and keeps the URI the client built.
            using (var client = new ManagementEndpointClient(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1/") }))
            using (var data = new MemoryStream(new byte[] { 1, 2, 3 }))
            {
                await client.PostBinaryFile("/storage/log/R&D #2+1.zip", data, CancellationToken.None);

                // The path's space, &, # and + must all be percent-escaped; left raw, & would
                // start a new parameter and # a fragment, so the server would get only
                // "/storage/log/R".
                Assert.Equal("?filePath=" + Uri.EscapeDataString("/storage/log/R&D #2+1.zip"), handler.RequestUri.Query);
            }
        }

        /// <summary>
        /// Makes a 2048-bit RSA key pair and a self-signed certificate for CN=node-7 (issuer equals
        /// subject) signed with SHA256WITHRSA. It packs both into an in-memory PKCS#12 blob and
        /// loads that as an exportable X509Certificate2, so the result carries its private key for
        /// signing and for TLS server authentication.
        /// </summary>
        internal static X509Certificate2 CreateNodeCertificate()
        {
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

            var generator = new X509V3CertificateGenerator();
            var name = new X509Name("CN=" + NodeId);
            // A random 64-bit probable prime, so each generated certificate gets its own positive
            // serial number.
            generator.SetSerialNumber(BigInteger.ProbablePrime(64, random));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            // Validity runs from one day before now to one day after, so small clock differences
            // still fall inside it.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(keys.Public);
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

            var store = new Pkcs12StoreBuilder().Build();
            // Storing the key entry with the certificate chain is what attaches the private key
            // when the blob is loaded again.
            store.SetKeyEntry(NodeId, new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "pw".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "pw", X509KeyStorageFlags.Exportable);
            }
        }

        /// <summary>
        /// The management endpoint on a loopback port: asks for Basic credentials, records each
        /// authenticated request and answers it with Respond's status and JSON body.
        /// </summary>
        internal sealed class LoopbackServer : IDisposable
        {
            /// <summary>
            /// Stays null until a candidate listener starts, and the constructor's loop runs until
            /// then.
            /// </summary>
            private HttpListener listener;

            public LoopbackServer()
            {
                // The probed port is free only until it is released: another process may take it first.
                for (var attempt = 0; this.listener == null; attempt++)
                {
                    // Port 0 asks the system for a free port; the probe is stopped at once so
                    // HttpListener can bind that port.
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();

                    this.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
                    var candidate = new HttpListener();
                    candidate.Prefixes.Add(this.BaseAddress.ToString());
                    // On attempts 0 to 4, a socket or listener failure closes the candidate and
                    // the loop probes again. On the sixth try the filter is false, and the
                    // exception leaves the constructor.
                    try
                    {
                        candidate.Start();
                        this.listener = candidate;
                    }
                    catch (Exception e) when (attempt < 5 && (e is SocketException || e is HttpListenerException))
                    {
                        candidate.Close();
                    }
                }
                // Serve runs in the background, and the constructor returns as soon as the
                // listener is accepting requests.
                Task.Run(() => this.Serve());
            }

            public Uri BaseAddress { get; private set; }

            /// <summary>
            /// Holds requests in arrival order. It is concurrent because Serve adds to it on
            /// another thread while the test reads it.
            /// </summary>
            public ConcurrentQueue<RecordedRequest> Requests { get; } = new ConcurrentQueue<RecordedRequest>();

            /// <summary>
            /// Returns the status code and the JSON body; a null body sends no content at all.
            /// </summary>
            public Func<HttpListenerRequest, Tuple<int, string>> Respond { get; set; }

            public void Dispose()
            {
                // Closing the listener makes GetContextAsync throw, which ends Serve.
                this.listener.Close();
            }

            private async Task Serve()
            {
                while (this.listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await this.listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    string body;
                    // The whole body is read first, so even a challenged request has its content
                    // consumed before the response.
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    var authorization = context.Request.Headers["Authorization"];
                    // A request without credentials gets 401 and a Basic challenge; it is not
                    // recorded and Respond is not asked.
                    if (authorization == null)
                    {
                        context.Response.StatusCode = 401;
                        context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"nodes\"");
                        context.Response.Close();
                        continue;
                    }

                    // Path keeps only the absolute path, so query strings never show up in the
                    // recorded path.
                    this.Requests.Enqueue(new RecordedRequest { Method = context.Request.HttpMethod, Path = context.Request.Url.AbsolutePath, Body = body, Authorization = authorization });
                    var answer = this.Respond(context.Request);
                    context.Response.StatusCode = answer.Item1;
                    if (answer.Item2 != null)
                    {
                        var bytes = Encoding.UTF8.GetBytes(answer.Item2);
                        context.Response.ContentType = "application/json";
                        context.Response.ContentLength64 = bytes.Length;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }

                    context.Response.Close();
                }
            }
        }

        /// <summary>
        /// Keeps the URI of the last request it saw and answers every request with an empty 200.
        /// </summary>
        private sealed class RecordingHandler : HttpMessageHandler
        {
            public Uri RequestUri { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                this.RequestUri = request.RequestUri;
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }

        /// <summary>
        /// Holds one authorized request as it was seen by LoopbackServer.
        /// </summary>
        internal sealed class RecordedRequest
        {
            public string Method { get; set; }

            public string Path { get; set; }

            public string Body { get; set; }

            public string Authorization { get; set; }
        }
    }
}
