/*
 * Speaks the STOMP protocol over a WebSocket transport. It opens the socket, sends CONNECT once
 * the socket is open, and treats the session as usable only after the server's CONNECTED frame.
 * Until then, Send, Subscribe, Unsubscribe, AcknowledgeMessage and Disconnect calls are queued as
 * closures and replayed in order when CONNECTED arrives. Incoming frames are parsed, acknowledged
 * when they carry a message-id, and dispatched by command to callbacks the caller sets. A timer
 * sends newline heartbeats at an interval taken from configuration and the server's heart-beat
 * reply, and it is stopped on disconnect or disposal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Net.Http.Headers;
using System.Threading;
using WellaNor.Common.Tracking;
using WellaNor.Common.Tracking.DistributedTracing;
using EvteTo.Cafe.Stomp.WebSocket;

namespace EvteTo.Cafe.Stomp
{
    public class StompClient : IDisposable
    {
        /// <summary>
        /// App setting read once in the constructor; only values above 5000 ms replace the default.
        /// </summary>
        private const string AppConfigHeartbeatPingIntervalKey = "Extensibility.STOMP.Heartbeat.Interval";
        /// <summary>
        /// Maps server frame commands to handlers. CONNECTED is handled internally, and the other
        /// entries forward to the settable callbacks, so a callback left null simply drops its
        /// frames.
        /// </summary>
        private readonly IDictionary<string, Action<StompMessage>> messageConsumers;
        private readonly ITransport transport;
        /// <summary>
        /// Holds commands issued before CONNECTED. Caller threads can enqueue while transport
        /// callbacks dequeue, which is why a concurrent queue is used.
        /// </summary>
        private readonly ConcurrentQueue<Action> commandQueue = new ConcurrentQueue<Action>();
        private bool disposed;
        /// <summary>
        /// Milliseconds between outgoing pings. It can be raised by configuration and again by the
        /// server's CONNECTED reply.
        /// </summary>
        private int outgoingPingInterval = 30000;
        private Timer outgoingPingTimer;

        public StompClient(Uri address)
        {
            this.Address = address;
            this.transport = new WebSocketTransport(address);
            this.messageConsumers = new Dictionary<string, Action<StompMessage>>
            {
                { "MESSAGE", msg => OnCommand(OnMessage, msg) },
                { "RECEIPT", msg => OnCommand(OnReceipt, msg) },
                { "ERROR", msg => OnCommand(OnError, msg) },
                { "CONNECTED", OnStompConnected },
            };
            this.InitializeHeartbeatInterval();
        }

        public Uri Address { get; private set; }

        public Action<StompMessage> OnMessage { get; set; }

        public Action<StompMessage> OnReceipt { get; set; }

        public Action<StompMessage> OnError { get; set; }

        public Action OnStompConnect { get; set; }

        public Action OnSocketDisconnect { get; set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Wires every transport callback before opening the socket, so the STOMP CONNECT frame
        /// goes out from OnOpen. Setting OnOpen here is also what Dispose checks to tell whether a
        /// socket may need closing.
        /// </summary>
        public void Connect(AuthenticationHeaderValue header)
        {
            this.transport.OnOpen = () =>
            {
                this.OnConnect();
            };

            this.transport.OnMessage = (msg) =>
            {
                this.HandleMessage(msg);
            };

            this.transport.OnDisconnect = () =>
            {
                this.OnDisconnect();
            };

            this.transport.OnError = (e) =>
            {
                OnSocketError(e);
            };

            this.transport.Connect(header);
        }

        /// <summary>
        /// If the session is not yet connected, DISCONNECT waits in the queue and is sent after
        /// CONNECTED.
        /// </summary>
        public void Disconnect()
        {
            this.ExecuteWhenConnected(() =>
            {
                var message = new StompMessage("DISCONNECT");
                this.transport.Send(StompMessageSerializer.Serialize(message));
                this.transport.Close();
                this.IsConnected = false;
            });
        }

        public void Send(string address, string message)
        {
            this.Send(address, message, null);
        }

        /// <summary>
        /// Each SEND gets a fresh GUID id, the current root trace id when there is one, and a
        /// receipt header only when receiptId is non-empty.
        /// </summary>
        public void Send(string address, string message, string receiptId)
        {
            this.ExecuteWhenConnected(() =>
            {
                // This runs when the command executes, which may be later: "queue/a" is sent as
                // "/queue/a", and the captured variable itself is rewritten.
                if (!address.StartsWith("/", StringComparison.Ordinal))
                {
                    address = string.Format(CultureInfo.InvariantCulture, "/{0}", address);
                }

                var sendMessage = new StompMessage("SEND", message);
                sendMessage["destination"] = address;
                sendMessage["id"] = Guid.NewGuid().ToString();
                var traceId = TraceContextProvider.RootTraceId();
                if (!string.IsNullOrEmpty(traceId))
                {
                    sendMessage["trace-id"] = traceId;
                }

                if (!string.IsNullOrEmpty(receiptId))
                {
                    sendMessage["receipt"] = receiptId;
                }

                this.transport.Send(StompMessageSerializer.Serialize(sendMessage));
            });
        }

        /// <summary>
        /// The subscription id is the destination itself, so Unsubscribe must be given that same
        /// destination string. With the client-individual ack mode each MESSAGE needs its own ACK,
        /// and HandleMessage sends it.
        /// </summary>
        public void Subscribe(string destination)
        {
            this.ExecuteWhenConnected(() =>
            {
                var message = new StompMessage("SUBSCRIBE");
                message["destination"] = destination;
                message["id"] = destination;
                message["ack"] = "client-individual";
                this.transport.Send(StompMessageSerializer.Serialize(message));
            });
        }

        public void Unsubscribe(string id)
        {
            this.ExecuteWhenConnected(() =>
            {
                var message = new StompMessage("UNSUBSCRIBE");
                message["id"] = id;
                this.transport.Send(StompMessageSerializer.Serialize(message));
            });
        }

        public void AcknowledgeMessage(string id)
        {
            this.ExecuteWhenConnected(() =>
            {
                var ackMessage = new StompMessage("ACK");
                ackMessage["message-id"] = id;

                this.transport.Send(StompMessageSerializer.Serialize(ackMessage));
            });
        }

        /// <summary>
        /// Suppressing finalization is harmless even though the class declares no finalizer.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            /* since this is now done in Dispose, there is no need for the
             * finalizer to dispose again */
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the ping timer first so no further pings are queued during shutdown. A connected
        /// session gets DISCONNECT directly; an unconnected one only has its socket closed if
        /// Connect was called. Any queued commands are then discarded, and disposing twice does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Free other state (managed objects).
                    Logs.WriteFormatted(TraceEventType.Information, "Info", "Disposing STOMP client");
                    this.DisposeHeartbeatTimer();
                    if (this.IsConnected)
                    {
                        this.Disconnect();
                    }
                    else if (this.transport.OnOpen != null)
                    {
                        // Not connected to STOMP, but the socket may be open. OnOpen is set by
                        // Connect; before Connect there is no socket to close.
                        this.transport.Close();
                    }

                    // process the remaining commands in the queue
                    Action command;
                    // Queued commands are logged by method name and dropped, not sent.
                    while (this.commandQueue.TryDequeue(out command))
                    {
                        Logs.WriteFormatted(TraceEventType.Information, "Info",
                            "STOMP client disposing, ignore command {0}", command.Method.Name);
                    }
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Invokes a frame callback only when one is set.
        /// </summary>
        private static void OnCommand(Action<StompMessage> action, StompMessage msg)
        {
            if (action != null)
            {
                action(msg);
            }
        }

        private static void OnSocketError(Exception e)
        {
            Logs.WriteFormatted(TraceEventType.Error, "Error", "Error STOMP websocket : {0}\n{1}", e.Message, e.ToString());
        }

        /// <summary>
        /// Runs the command immediately while connected; otherwise it is deferred until
        /// OnStompConnected drains the queue.
        /// </summary>
        private void ExecuteWhenConnected(Action command)
        {
            if (this.IsConnected)
            {
                command();
            }
            else
            {
                this.commandQueue.Enqueue(command);
            }
        }

        private void OnConnect()
        {
            var message = new StompMessage("CONNECT");
            // The heart-beat header is "cx,cy": for example "30000,0" offers a ping every 30000 ms
            // and asks the server for none.
            message["heart-beat"] = string.Format(CultureInfo.InvariantCulture, "{0},0", this.outgoingPingInterval);

            this.transport.Send(StompMessageSerializer.Serialize(message));
        }

        private void OnStompConnected(StompMessage obj)
        {
            // The flag is set before the queue is drained, so replayed commands run directly
            // instead of being queued again. OnStompConnect fires before them.
            this.IsConnected = true;
            this.InitializeHeartbeat(obj);

            if (this.OnStompConnect != null)
            {
                this.OnStompConnect();
            }

            // process command queue
            Action command;
            while (this.commandQueue.TryDequeue(out command))
            {
                command();
            }
        }

        /// <summary>
        /// Timer callback; the frame body is a lone newline, which is a STOMP heartbeat.
        /// </summary>
        private void SendPingCommand(object stateInfo)
        {
            this.ExecuteWhenConnected(() =>
            {
                this.transport.Send("\n");
            });
        }

        /// <summary>
        /// Commands issued after this point queue up until a new CONNECTED frame arrives.
        /// </summary>
        private void OnDisconnect()
        {
            this.IsConnected = false;
            this.DisposeHeartbeatTimer();

            if (this.OnSocketDisconnect != null)
            {
                this.OnSocketDisconnect();
            }
        }

        private void HandleMessage(string data)
        {
            // Frames of length 0 or 1, such as a bare heartbeat newline, are not logged.
            if (data != null && data.Length > 1)
            {
                Logs.WriteFormatted(TraceEventType.Verbose, "Trace", "STOMP message received: {0}", data);
            }

            // A heartbeat "\n" parses to an empty command, which is not in the consumer map, and
            // its length of 1 suppresses the warning below. An empty string gives a null command
            // and returns here.
            var message = StompMessageSerializer.Deserialize(data);
            if (message == null || message.Command == null)
            {
                return;
            }

            string traceId;
            // A trace-id header on an incoming frame starts a trace context with that id before
            // dispatch.
            if (message.Headers.TryGetValue("trace-id", out traceId))
            {
                TraceContextProvider.Create(traceId);
            }

            if (!this.messageConsumers.ContainsKey(message.Command))
            {
                if (data.Length > 1)
                {
                    // if it's not just a heartbeat, log a warning
                    Logs.WriteFormatted(TraceEventType.Warning, "Warning", "Unrecognized STOMP command '{0}' message: {1}", message.Command, data);
                }

                return;
            }

            string msgId;
            // Any recognised frame carrying a message-id is acknowledged before its consumer runs,
            // whatever the consumer then does.
            if (message.Headers.TryGetValue("message-id", out msgId))
            {
                Logs.WriteFormatted(TraceEventType.Verbose, "Trace", "STOMP acknowledge message with id {0}", msgId);
                this.AcknowledgeMessage(msgId);
            }

            this.messageConsumers[message.Command](message);
        }

        private void InitializeHeartbeatInterval()
        {
            // A missing or unparsable setting, or a value of 5000 or less, keeps 30000; for
            // example "10000" sets 10000 ms.
            string pingIntervalAppSetting = ConfigurationManager.AppSettings[AppConfigHeartbeatPingIntervalKey];
            int pingInterval;
            if (int.TryParse(pingIntervalAppSetting, out pingInterval))
            {
                if (pingInterval > 5000)
                {
                    this.outgoingPingInterval = pingInterval;
                }
            }

            Logs.WriteFormatted(TraceEventType.Information, "Info", "STOMP outgoing heartbeat ping interval is {0} ms", this.outgoingPingInterval);
        }

        /// <summary>
        /// Reads the server's "sx,sy" heart-beat reply and takes the larger of sy and the local
        /// interval. With a local 30000, "0,10000" gives 30000 and "0,60000" gives 60000. A second
        /// value of zero or less, a malformed header or a missing header leaves no ping timer
        /// running.
        /// </summary>
        private void InitializeHeartbeat(StompMessage message)
        {
            string heartBeatHeader;
            if (message.Headers.TryGetValue("heart-beat", out heartBeatHeader))
            {
                string[] heatBeatIntervals = heartBeatHeader.Split(new char[] { ',' });
                if (heatBeatIntervals == null || heatBeatIntervals.Length != 2)
                {
                    Logs.WriteFormatted(TraceEventType.Error, "Error",
                        "STOMP Server returned invalid heartbeat header '{0}'. No heartbeat negotiated!", heartBeatHeader);
                    return;
                }

                int outgoingPongFrequency;
                if (int.TryParse(heatBeatIntervals[1], out outgoingPongFrequency) && outgoingPongFrequency > 0)
                {
                    // Removes any timer from an earlier session so a reconnect does not leave two
                    // timers pinging.
                    this.DisposeHeartbeatTimer();

                    this.outgoingPingInterval = Math.Max(outgoingPongFrequency, this.outgoingPingInterval);
                    // The first ping fires after one full interval and then repeats at the same
                    // period on a thread-pool thread.
                    this.outgoingPingTimer = new Timer(this.SendPingCommand, null, this.outgoingPingInterval, this.outgoingPingInterval);
                    Logs.WriteFormatted(TraceEventType.Information, "Info", "Set outgoing STOMP heartbeat ping interval to {0} ms", this.outgoingPingInterval);
                }
                else
                {
                    Logs.WriteFormatted(TraceEventType.Error, "Error", "STOMP Server returned invalid heartbeat header '{0}'. No heartbeat negotiated!", heartBeatHeader);
                }
            }
            else
            {
                Logs.WriteFormatted(TraceEventType.Warning, "Warning", "STOMP server did not returned heartbeat header. No heartbeat negotiated!");
            }
        }

        /// <summary>
        /// Clears the field after disposing, so repeated calls do nothing.
        /// </summary>
        private void DisposeHeartbeatTimer()
        {
            if (this.outgoingPingTimer != null)
            {
                Logs.WriteFormatted(TraceEventType.Verbose, "Warning", "Dispose STOMP heartbeat ping timer");
                this.outgoingPingTimer.Dispose();
                this.outgoingPingTimer = null;
            }
        }
    }
}
