/*
 * Exercises RestClient over real HTTP on the loopback interface. LoopbackServer answers every
 * request through a handler that returns a status, a body and an optional Location header.
 * JsonRestClient pairs the client with a JSON formatter. One test reads an Item, creates another,
 * and checks that the server saw the posted JSON and the trace-id header set through
 * TraceContextProvider. The other checks that a 404 surfaces as HtmlResponseException carrying the
 * response. Each server is disposed at the end of its test, because its accept loop runs on a pool
 * thread until the listener closes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WellaNor.Common.Client;
using WellaNor.Common.Tracking.DistributedTracing;
using Xunit;

namespace WellaNor.Common.Tests
{
    public class RestClientTests
    {
        /// <summary>
        /// Its property names match the JSON keys the GET handler returns and the text the test
        /// looks for in the posted body.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public int Size { get; set; }
        }

        /// <summary>
        /// Gives RestClient a fresh HttpClient and a JSON formatter, so both tests can make
        /// assertions on JSON text.
        /// </summary>
        private sealed class JsonRestClient : RestClient
        {
            public JsonRestClient() : base(new HttpClient(), new JsonMediaTypeFormatter())
            {
            }
        }

        /// <summary>A loopback server on a free port; each request is answered by the handler.</summary>
        private sealed class LoopbackServer : IDisposable
        {
            /// <summary>
            /// Assigned only after Start succeeds, and the constructor loop runs until it is
            /// non-null, so the accept loop never sees null.
            /// </summary>
            private HttpListener listener;

            public LoopbackServer(Func<HttpListenerRequest, string, Tuple<int, string, string>> handler)
            {
                // The probed port is free only until it is released: another process may take it first.
                for (var attempt = 0; listener == null; attempt++)
                {
                    // Port 0 asks the operating system for any free port. The probe is stopped at
                    // once so HttpListener can bind the same number.
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    BaseUri = new Uri("http://127.0.0.1:" + port + "/");
                    var candidate = new HttpListener();
                    candidate.Prefixes.Add(BaseUri.ToString());
                    // Only socket and listener errors on attempts 0 to 4 are caught and retried. A
                    // sixth failure, or any other exception, leaves the constructor.
                    try
                    {
                        candidate.Start();
                        listener = candidate;
                    }
                    catch (Exception e) when (attempt < 5 && (e is SocketException || e is HttpListenerException))
                    {
                        // The failed candidate is closed before the next probe so it holds no
                        // prefix or handle.
                        candidate.Close();
                    }
                }
                // Requests are served one at a time. GetContext throws once Dispose closes the
                // listener, and that ends the loop.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = listener.GetContext(); }
                        catch (Exception) { return; }

                        string body;
                        // The body is read fully before the handler runs, so the handler gets it
                        // as a string. A null reply body is sent as empty, and a null Location
                        // adds no header.
                        using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                        var reply = handler(context.Request, body);
                        context.Response.StatusCode = reply.Item1;
                        if (reply.Item3 != null) context.Response.AddHeader("Location", reply.Item3);
                        var bytes = Encoding.UTF8.GetBytes(reply.Item2 ?? string.Empty);
                        context.Response.ContentType = "application/json";
                        // HttpListenerResponse needs ContentLength64 set before the write. It is
                        // set from the UTF-8 byte count, not the string length.
                        context.Response.ContentLength64 = bytes.Length;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        // Close completes the response. Without it the client would keep waiting
                        // for the body.
                        context.Response.Close();
                    }
                });
            }

            public Uri BaseUri { get; private set; }

            public void Dispose() { listener.Close(); }
        }

        [Fact]
        public async Task GetAndCreateExchangeJsonWithTheServer()
        {
            // These are written on the server thread. They are read only after CreateResource has
            // returned, which happens after the handler has stored them.
            string postedBody = null, postedTraceId = null;
            using (var server = new LoopbackServer((request, body) =>
            {
                if (request.HttpMethod == "GET")
                    return Tuple.Create(200, "{\"Name\":\"disk\",\"Size\":40}", (string)null);
                postedBody = body;
                postedTraceId = request.Headers["trace-id"];
                // request.Url ends in "items", so the Location is .../items/7. The test expects
                // CreateResource to return that as a Uri.
                return Tuple.Create(201, string.Empty, request.Url + "/7");
            }))
            using (var client = new JsonRestClient())
            {
                var item = await client.GetResource<Item>(new Uri(server.BaseUri, "items/1"));
                Assert.Equal("disk", item.Name);
                Assert.Equal(40, item.Size);

                // Sets the trace id that the test expects the client to send as the trace-id
                // header on the next POST.
                TraceContextProvider.Create("root-42");
                var location = await client.CreateResource(new Uri(server.BaseUri, "items"), new Item { Name = "nic", Size = 1 });

                Assert.Equal(new Uri(server.BaseUri, "items/7"), location);
                Assert.Contains("\"Name\":\"nic\"", postedBody);
                Assert.Equal("root-42", postedTraceId);
            }
        }

        [Fact]
        public async Task AnErrorStatusThrowsWithTheResponse()
        {
            using (var server = new LoopbackServer((request, body) => Tuple.Create(404, "{\"error\":\"no such item\"}", (string)null)))
            using (var client = new JsonRestClient())
            {
                // The 404 with a JSON body is expected to throw rather than return a default Item.
                // The exception exposes the response and carries the body text in its message.
                var error = await Assert.ThrowsAsync<HtmlResponseException>(() => client.GetResource<Item>(new Uri(server.BaseUri, "items/9")));

                Assert.Equal(HttpStatusCode.NotFound, error.Response.StatusCode);
                Assert.Contains("no such item", error.Message);
            }
        }
    }
}
