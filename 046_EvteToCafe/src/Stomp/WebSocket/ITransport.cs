using System;
using System.Net.Http.Headers;

namespace EvteTo.Cafe.Stomp.WebSocket
{
    /// <summary>
    /// Socket-level transport for STOMP frames; the callbacks should be set before Connect so no
    /// events are missed.
    /// </summary>
    public interface ITransport
    { 
        /// <summary>
        /// Gets or sets an action to take when a connection is opened.
        /// </summary>
        Action OnOpen { get; set; }
        
        /// <summary>
        /// Gets or sets an action to take when a message is received from the broker.
        /// </summary>
        Action<string> OnMessage { get; set; }
        
        /// <summary>
        /// Gets or sets an action to take when an error occurs during the connection.
        /// </summary>
        Action<Exception> OnError { get; set; }

        /// <summary>
        /// Gets or sets an action to take when the connection is closed.
        /// </summary>
        Action OnDisconnect { get; set; }
        
        /// <summary>
        /// Connects to a broker using the specified authentication header.
        /// </summary>
        /// <param name="header">Authentication header to use for the connection.</param>
        void Connect(AuthenticationHeaderValue header);

        /// <summary>
        /// Sends one raw frame string; meant for use after OnOpen has fired.
        /// </summary>
        void Send(string message);
        
        /// <summary>
        /// After Close, expect OnDisconnect rather than further OnMessage calls.
        /// </summary>
        void Close();
    }
}
