/*
 * Header names and command verbs used to build and read STOMP frames; the commands are uppercase,
 * as the STOMP protocol requires.
 */
namespace EvteTo.Cafe.Stomp
{
    /// <summary>
    /// Specifies constants needed to construct STOMP messages.
    /// </summary>
    public static class StompConstants
    {
        /// <summary>
        /// The id header names a subscription in SUBSCRIBE and UNSUBSCRIBE frames, while message-id
        /// arrives on MESSAGE frames.
        /// </summary>
        public const string HeaderId = "id";
        public const string HeaderMessageId = "message-id";
        public const string HeaderDestination = "destination";
        /// <summary>
        /// A frame carrying a receipt header asks the server to answer with a RECEIPT frame.
        /// </summary>
        public const string HeaderReceipt = "receipt";
        public const string HeaderAcknowledge = "ack";
        public const string HeaderHeartbeat = "heart-beat";
        /// <summary>
        /// This value for the ack header means each message is acknowledged on its own with an ACK
        /// frame, not cumulatively.
        /// </summary>
        public const string ClientAcknowledge = "client-individual";
        public const string CommandConnect = "CONNECT";
        public const string CommandConnected = "CONNECTED";
        public const string CommandDisconnect = "DISCONNECT";
        public const string CommandSubscribe = "SUBSCRIBE";
        public const string CommandUnsubscribe = "UNSUBSCRIBE";
        public const string CommandMessage = "MESSAGE";
        public const string CommandAcknowledge = "ACK";
        public const string CommandReceipt = "RECEIPT";
        public const string CommandSend = "SEND";
        public const string CommandError = "ERROR";
    }
}
