/*
 * Carries STOMP text over a web socket: the http or https address is rewritten to ws or wss,
 * Connect builds a wrapper with the authorization header and wires the callback properties to its
 * events, and Send and Close forward to that wrapper.
 */
using System;
using System.Net.Http.Headers;
using WellaNor.Common.Tracking;

namespace EvteTo.Cafe.Stomp.WebSocket
{
    public class WebSocketTransport : ITransport
    {
        private readonly Uri websocketAddress;
        private WebSocketWrapper webSocket;
        public WebSocketTransport(Uri address)
        {
            websocketAddress = TransformHttpUriToWebSocketUri(address);
        }
        /// <summary>
        /// The callback properties are read once here, so they must be set before Connect; later
        /// assignments do not reach the socket. Send and Close need Connect to have run first.
        /// </summary>
        public void Connect(AuthenticationHeaderValue header)
        {
            webSocket = WebSocketWrapper.Create(websocketAddress, header);

            webSocket.OnOpen(OnOpen);
            webSocket.OnMessage(OnMessage);
            webSocket.OnError(OnError);
            webSocket.OnClose(OnDisconnect);

            webSocket.Connect();
        }

        public void Send(string message)
        {
            // Null, empty and one-character messages are still sent, but they are not logged.
            if (message!=null && message.Length > 1)
            {
                Logs.WriteFormatted(System.Diagnostics.TraceEventType.Verbose, "Trace", "STOMP client is sending '{0}'", message);
            }
            webSocket.SendMessage(message);
        }

        public Action OnOpen { get; set; }
        public Action<string> OnMessage { get; set; }
        public Action<Exception> OnError { get; set; }
        public Action OnDisconnect { get; set; }

        public void Close()
        {
            webSocket.Disconnect();
        }

        private static Uri TransformHttpUriToWebSocketUri(Uri uri)
        {
            var tempAddress = uri.AbsoluteUri;
            tempAddress = tempAddress
                .Replace("http://", "ws://")
                .Replace("https://", "wss://");
            return new Uri(tempAddress);
        }
    }
}
