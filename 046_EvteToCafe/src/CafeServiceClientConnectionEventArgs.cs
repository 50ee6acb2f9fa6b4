/*
 * Event data carrying the connection state a client has just switched to, fixed when the object is
 * built.
 */
using System;

namespace EvteTo.Cafe
{
    public class CafeServiceClientConnectionEventArgs : EventArgs
    {
        public CafeServiceClientConnectionEventArgs(bool newConnectionState)
        {
            this.NewConnectionState = newConnectionState;
        }

        public bool NewConnectionState { get; private set; }
    }
}
