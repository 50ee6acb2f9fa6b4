/*
 * Thin adapter over a WebSocket4Net socket: the constructor configures the socket with an optional
 * Authorization header, the On methods turn its events into plain delegates, and Connect,
 * SendMessage and Disconnect pass straight through to it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using WebSocket4Net;

namespace EvteTo.Cafe.Stomp.WebSocket
{
    public class WebSocketWrapper : IDisposable
    {
        protected WebSocketWrapper(Uri uri, AuthenticationHeaderValue header)
        {
            var headers = new List<KeyValuePair<string, string>>();
            // With no header the handshake carries no Authorization entry; otherwise the header's
            // ToString form, scheme followed by parameter, becomes the value.
            if (header != null)
            {
                headers.Add(new KeyValuePair<string, string>("Authorization", header.ToString()));
            }

            ws = new WebSocket4Net.WebSocket(
                                                uri.AbsoluteUri,
                                                "",
                                                null,
                                                headers,
                                                "",
                                                "",
                                                WebSocketVersion.None
                                               );
            // Pings are sent automatically, which keeps an idle connection alive.
            ws.EnableAutoSendPing = true;
            
            // Set to false, so a TLS handshake with a server whose certificate does not validate
            // fails instead of connecting.
            ws.Security.AllowUnstrustedCertificate = false;
        }

        public static WebSocketWrapper Create(Uri uri, AuthenticationHeaderValue header)
        {
            return new WebSocketWrapper(uri, header);
        }

        public void Connect()
        {
            ws.Open();
        }

        public void Disconnect()
        {
            ws.Close();
            ws.Dispose();
        }

        public void SendMessage(string message)
        {
            ws.Send(message);
        }

        public void OnOpen(Action action)
        {
            // Each call adds another handler, so registering the same kind twice runs both actions
            // on every event.
            ws.Opened += (o, e) => action();
        }

        public void OnMessage(Action<string> action)
        {
            ws.MessageReceived += (o, e) => action(e.Message);
        }

        public void OnClose(Action action)
        {
            ws.Closed += (o, e) => action();
        }

        public void OnError(Action<Exception> action)
        {
            ws.Error += (o, e) => action(e.Exception);
        }

        #region Disposal

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated Dispose calls do the work only once, and when disposing
        /// is false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Disconnect();
                    ws.Dispose();
                }
                disposed = true;
            }
        }

        #endregion

        private readonly WebSocket4Net.WebSocket ws;
        private bool disposed;
    }
}
