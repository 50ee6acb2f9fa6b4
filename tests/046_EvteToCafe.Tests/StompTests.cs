/*
 * Tests how STOMP messages are built, whether escaped headers survive a round trip through the
 * serializer, and how the client shuts down while a raw TCP socket plays the websocket server and
 * never sends CONNECTED.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using EvteTo.Cafe.Stomp;
using Xunit;

namespace EvteTo.Cafe.Tests
{
    public class StompTests
    {
        [Fact]
        public void ContentLengthCountsTheBodysUtf8Bytes()
        {
            // "Grüße" is 5 characters, but ü and ß take two UTF-8 bytes each: 1+1+2+2+1 = 7.
            Assert.Equal("7", new StompMessage("SEND", "Gr\u00fc\u00dfe")["content-length"]);
        }

        [Fact]
        public void HeaderWithBackslashBeforeALetterSurvivesTheRoundTrip()
        {
            var message = new StompMessage("SEND", "x");
            // "\n" inside this value could be read as the STOMP newline escape, so the serializer
            // has to escape the backslash itself to get the same text back.
            message["destination"] = @"C:\new\reports";

            var received = StompMessageSerializer.Deserialize(StompMessageSerializer.Serialize(message));

            Assert.Equal(@"C:\new\reports", received["destination"]);
        }

        [Fact]
        public void DisposeBeforeTheConnectedFrameClosesTheSocket()
        {
            var listener = new TcpListener(IPAddress.Loopback, 18121);
            listener.Start();
            try
            {
                var client = new StompClient(new Uri("http://127.0.0.1:18121/liveEvents/websocket"));
                // Connect is called before the server accepts; the listener's backlog holds the
                // pending connection until AcceptTcpClient.
                client.Connect(null);
                using (var socket = listener.AcceptTcpClient())
                {
                    // Answers the websocket handshake, then waits for the client's CONNECT frame.
                    var stream = socket.GetStream();
                    // A five-second limit turns a client that never sends or never closes into an
                    // IOException instead of a hang.
                    stream.ReadTimeout = 5000;
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string line, key = null;
                    while ((line = reader.ReadLine()) != string.Empty)
                    {
                        if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                        {
                            // Eighteen is the length of "Sec-WebSocket-Key:", so only the key
                            // value is left.
                            key = line.Substring(18).Trim();
                        }
                    }

                    // The accept value follows the websocket handshake rule: SHA-1 of the key
                    // joined with the protocol's GUID, then Base64.
                    var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                    var buffer = new byte[4096];
                    // This read receives the client's CONNECT frame; no CONNECTED frame is ever
                    // sent back.
                    Assert.True(stream.Read(buffer, 0, buffer.Length) > 0);

                    // Disposes the client while it is still waiting for the server to confirm the
                    // connection.
                    client.Dispose();

                    // The socket ends (after the close frame) instead of timing out.
                    while (stream.Read(buffer, 0, buffer.Length) > 0)
                    {
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
