using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using WellaNor.Common.Tracking;
using EvteTo.Cafe.ComponentRegistryTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// The base Cafe service wrapper class
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Subclasses check their own thresholds")]
    public class CafeServiceClientBase : AuthenticatedJsonRestClient, ICafeServiceClient
    {        
        #region Private Data

        /// <summary>
        /// This value is used only to label connection-state log messages.
        /// </summary>
        private readonly string endpointTypeId;  // one of Constants.Endpoints.* //

        // Allows us to report connection status changes only once when state changes.  Also note that we don't detect failures
        // here (e.g. send request) so we need another layer on top to monitor this. //
        private object connectionLock = new object();
        /// <summary>
        /// The client starts out as connected, so the first failure raises an event but the first
        /// success does not.
        /// </summary>
        private bool connectionState = true;
        private bool disposed;

        private enum ConnectionState
        {
            NotConnected,
            Connected,
            /// <summary>
            /// An Ambiguous state never changes connectionState; it only marks a response that
            /// proves neither a live nor a dead connection.
            /// </summary>
            Ambiguous
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="factory">A factory for creating pre-configured clients of various types</param>
        /// <param name="endpoint">The destination endpoint for which to create the client</param>
        /// <param name="user">The security context containing the credentials with which
        /// to service requests</param>
        public CafeServiceClientBase(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
            Factory = factory;
            endpointTypeId = endpoint.EndPointType.TypeId;

            string timeoutConfigValue = ConfigurationManager.AppSettings.Get("cafeTimeoutInSeconds");
            int connectionTimeout;
            // If the setting is missing or is not a number, the timeout falls back to 3600
            // seconds, one hour.
            if (!Int32.TryParse(timeoutConfigValue, out connectionTimeout))
            {
                connectionTimeout = 3600;
            }

            // This must be set before the first request is sent, because HttpClient rejects
            // changes to Timeout after that.
            this.HttpClient.Timeout = TimeSpan.FromSeconds(connectionTimeout);

            string pageSizeConfigValue = ConfigurationManager.AppSettings.Get("cafeRequestPageSize");
            int requestPageSize;
            // If the setting is missing or is not a number, the page size falls back to 10
            // records.
            requestPageSize = Int32.TryParse(pageSizeConfigValue, out requestPageSize) ? requestPageSize : 10;

            PageSize = requestPageSize;
        }

        #endregion

        #region ICafeServiceClientBase

        /// <summary>
        /// An event that is raised when the connection state of the client changes
        /// </summary>
        public event EventHandler ConnectionStateChanged;

        /// <summary>
        /// Obtains a factory that can be used to create new instances
        /// of a ServiceClientBase
        /// </summary>
        public ICafeServiceClientFactory Factory { get; private set; }

        /// <summary>
        /// Obtains a value indicating if the client is currently "connected" (that is, there is
        /// a known issue preventing communications, or all is well)
        /// </summary>
        public bool IsConnected
        {
            get
            {
                lock (connectionLock)
                {
                    return connectionState;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether disposal of this client is suppressed
        /// </summary>
        public bool DisableDispose { get; set; }

        /// <summary>
        /// Gets or sets the number of records to fetch per call when a list method is called to obtain a
        /// collection of resources.
        /// </summary>
        public int PageSize { get; set; }

        #endregion

        #region Protected Overrides to Base Class

        /// <summary>
        /// Logical callback point that allows subclasses to do additional checks after a response is
        /// received.  This call is made when we're still on the HTTP's thread.
        /// </summary>
        /// <param name="responseStatus">The status of the response from the driver for the request</param>
        protected override void OnResponseComplete(HttpStatusCode responseStatus)
        {
            ConnectionState newConnectionState;

            switch (responseStatus)
            {
                // Only these success codes count as proof of a connection. Any other status,
                // including 4xx and 5xx responses, is treated as Ambiguous, because the server did
                // answer.
                case HttpStatusCode.Continue:
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:
                case HttpStatusCode.Accepted:
                case HttpStatusCode.NoContent:
                case HttpStatusCode.PartialContent:
                    newConnectionState = ConnectionState.Connected;
                    break;

                default:
                    newConnectionState = ConnectionState.Ambiguous;
                    break;
            }

            UpdateConnectionState(newConnectionState);
        }

        /// <summary>
        /// Logical callback point that subclasses can use to do additional checks when the request
        /// failed (e.g. an exception is set in then completed status).  This is called on the main
        /// thread of the HTTP handler.
        /// </summary>
        /// <param name="exception">The value of the exception
        /// raised</param>
        protected override void OnRequestFailure(HttpRequestException exception)
        {
            // Only a transport-level failure (an HttpRequestException) marks the client as
            // disconnected.
            ConnectionState newConnectionState = ConnectionState.NotConnected;

            UpdateConnectionState(newConnectionState);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes of resources held by this client
        /// </summary>
        /// <param name="disposing">Indicates if Dispose is being called
        /// through explicit disposal (true) or finalization (false)</param>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        [SuppressMessage("Microsoft.Usage", "CA2215:Dispose methods should call base class dispose")]
        protected sealed override void Dispose(bool disposing)
        {
            // When DisableDispose is set, the call returns here and neither the base dispose nor
            // the state change runs; shared clients rely on this to outlive a using block.
            if (DisableDispose)
            {
                return;
            }

            // The base dispose runs on every call, and only the block below is guarded by the
            // disposed flag.
            base.Dispose(disposing);

            //
            // Originally the base class provided the mechanism for ensuring that the client was only disposed
            // once. However, once this class changed the HTTP client member to be a property, it no longer could
            // ensure that the body of the disposal logic would only be called once. This is required since some of
            // our web connections (such as the ServerSentEventCafeConnection) depend on the clients or client factories
            // staying alive outside of a using() block.
            // 
            // The basic implementation here detects redundant calls to dispose.
            //
            if(!disposed)
            {
                if(disposing)
                {
                    // Subscribers are told of the disconnect only on explicit disposal, never from
                    // the finalizer.
                    UpdateConnectionState(ConnectionState.NotConnected);
                }

                disposed = true;
            }
        }

        #endregion

        #region Private Methods

        private void UpdateConnectionState(ConnectionState newState)
        {
            bool stateChanged = false;
            bool isConnected = false;

            EventHandler connectionStateChanged;

            lock (connectionLock)
            {
                // The event is raised only on an actual change, so repeated successes or repeated
                // failures stay silent.
                if (newState == ConnectionState.Connected && !connectionState)
                {
                    // We've reconnected
                    isConnected = connectionState = true;
                    stateChanged = true;
                }
                else if (newState == ConnectionState.NotConnected && connectionState)
                {
                    // We were previously connected, but now have had a failure
                    isConnected = connectionState = false;
                    stateChanged = true;
                }
            }

            if (stateChanged)
            {
                // Logging and raising the event happen outside the lock, so a handler that calls
                // back into this client cannot deadlock.
                Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "Client connection for endpoint {0}: {1}", endpointTypeId, isConnected);

                // The delegate is copied to a local first, so that a subscriber removed on another
                // thread cannot cause a null call.
                connectionStateChanged = ConnectionStateChanged;
                if (connectionStateChanged != null)
                {
                    connectionStateChanged(this, new CafeServiceClientConnectionEventArgs(isConnected));
                }
            }
        }


        #endregion
    }
}
